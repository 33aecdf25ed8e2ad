// Stand-in for the remote module, the serial readout that the handheld drives. It reads commands
// ending in CR on standard input and answers lines ending in CR LF on standard output, so socat
// can put it behind a pseudo-terminal:
//   socat pty,raw,echo=0,link=COM5 EXEC:"mono Device.exe 21.5 400"
// Its readings come from the command line: the thermistor temperature in °C, then the period in
// microseconds of each cell (up to six; cells not given read zero).
// It is also a probe reel. An argument holding slashes is the digital probe on it,
// "model/serial[/zeroA/factorA/offsetA/zeroB/factorB/offsetB]" (socat takes commas for its own);
// with none it is an analog reel.
// Commands it does not know are answered "?", as an analog reel answers "G" and "#".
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
        private static string _probe;
        private static double[] _gage = { 0, 1, 0, 0, 1, 0 };

        public static void Main(string[] args)
        {
            _temperature = double.Parse(args[0], CultureInfo.InvariantCulture);
            int cell = 0;
            for (int i = 1; i < args.Length; i++)
            {
                string[] probe = args[i].Split('/');
                if (probe.Length < 2)
                {
                    if (cell < 6) _periods[cell++] = double.Parse(args[i], CultureInfo.InvariantCulture);
                    continue;
                }
                _probe = probe[0] + "," + probe[1];
                for (int g = 2; g < probe.Length && g < 8; g++)
                {
                    _gage[g - 2] = double.Parse(probe[g], CultureInfo.InvariantCulture);
                }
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
            else if (_probe != null && command == "G")
            {
                Send(Gage());
            }
            else if (_probe != null && command == "#")
            {
                Send(_probe);
            }
            else if (_probe != null && command.StartsWith("G70") && command.Length > 3)
            {
                // G70A/L/zero/factor/offset (or B) writes one channel's gage parameters.
                string[] values = command.Split('/');
                int channel = command[3] == 'B' ? 3 : 0;
                for (int i = 0; i < 3; i++)
                {
                    _gage[channel + i] = double.Parse(values[i + 2], CultureInfo.InvariantCulture);
                }
                Send(Gage());
            }
            else if (command == "4" && (_probe == null || !_probe.Contains("6101D")))
            {
                // The firmware of the analog reel or of the digital probe; a tiltmeter has none here.
                Send(_probe == null ? "REEL VER 1.3.1" : "PROBE VER 2.1.0");
            }
            else if (_probe != null && command == "V")
            {
                // The digital reel's firmware; a tiltmeter answers its own.
                Send(_probe.Contains("6101D") ? "TILT VER 3.0.1" : "REEL VER 1.4.1");
            }
            else
            {
                Send("?");
            }
        }

        /// <summary>
        /// Gage type, zero reading, gage factor and offset of channels A and B.
        /// </summary>
        private static string Gage()
        {
            return string.Format(CultureInfo.InvariantCulture, "GT:1A ZR:{0:F6} GF:{1:F6} GO:{2:F6} GT:1B ZR:{3:F6} GF:{4:F6} GO:{5:F6}",
                _gage[0], _gage[1], _gage[2], _gage[3], _gage[4], _gage[5]);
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
