// Stand-in for the remote module, the serial readout that the handheld drives. It reads commands
// ending in CR on standard input and answers lines ending in CR LF on standard output, so socat
// can put it behind a pseudo-terminal:
//   socat pty,raw,echo=0,link=COM5 EXEC:"mono Device.exe 21.5 400"
// Its readings come from the command line: the thermistor temperature in °C, then the period in
// microseconds of each cell (up to six; cells not given read zero).
using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Device
{
    public static class Program
    {
        private static readonly object _out = new object();
        private static volatile bool _streaming;
        private static double _temperature;
        private static double[] _periods = new double[6];

        public static void Main(string[] args)
        {
            _temperature = double.Parse(args[0], CultureInfo.InvariantCulture);
            for (int i = 1; i < args.Length && i <= 6; i++)
            {
                _periods[i - 1] = double.Parse(args[i], CultureInfo.InvariantCulture);
            }
            new Thread(Stream) { IsBackground = true }.Start();

            StringBuilder command = new StringBuilder();
            int c;
            while ((c = Console.In.Read()) >= 0)
            {
                if (c == '\r' || c == '\n')
                {
                    if (command.Length > 0) Answer(command.ToString().Trim());
                    command.Length = 0;
                }
                else
                {
                    command.Append((char)c);
                }
            }
        }

        private static void Answer(string command)
        {
            if (command == "VA")
            {
                _streaming = true;
            }
            else if (command == "VB" || command == "O")
            {
                _streaming = false;
            }
            else if (command.StartsWith("V6") && command.Length > 2)
            {
                // One reading, led by the mode asked for.
                Send(command.Substring(2, 1) + " " + Frame());
            }
        }

        private static void Stream()
        {
            while (true)
            {
                if (_streaming) Send(Frame());
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Six cells of seven digits with three implied decimals, then the temperature.
        /// </summary>
        private static string Frame()
        {
            StringBuilder frame = new StringBuilder();
            foreach (double period in _periods)
            {
                frame.Append(((long)Math.Round(period * 1000)).ToString("0000000")).Append(' ');
            }
            return frame.Append(_temperature.ToString("+0.0;-0.0", CultureInfo.InvariantCulture)).ToString();
        }

        private static void Send(string line)
        {
            lock (_out)
            {
                Console.Out.Write(line + "\r\n");
                Console.Out.Flush();
            }
        }
    }
}
