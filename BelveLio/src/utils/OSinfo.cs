/*
 * Classifies the running system once, in the constructor, into an OStype value that MyOStype then
 * returns. Non-CE platforms are Unknown; on Windows CE, the platform string from
 * SystemParametersInfo separates PocketPC from other CE devices, and for PocketPC the major, minor
 * and build numbers of Environment.OSVersion pick the Windows Mobile release.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace BelveLio.utils
{
    public class OSinfo
    {
        /// <summary>
        /// Unknown is the fallback for any platform or version the constructor does not match.
        /// </summary>
        public enum OStype
        {
            WinCE,
            WinMob2003,
            WinMob2003SE,
            WinMob5_0,
            WinMob6_0,
            WinMob6_1,
            WinMob6_1_4,
            WinMob6_5,
            WinMob6_5_3,
            Unknown
        }

        private OStype _myOStype = OStype.Unknown;

        public OSinfo()
        {
            // Environment.OSVersion supplies both the platform check and the version numbers
            // tested below.
            OperatingSystem myOSv = Environment.OSVersion;

            if (myOSv.Platform != PlatformID.WinCE)
            {
                this._myOStype = OStype.Unknown;
            }
            else
            {
                //Check if PocketPC here: IntegratedCF, Smartphone
                string platType = GetPlatformType();
                // Any platform string other than PocketPC, including the result of a failed query,
                // yields plain WinCE.
                if (platType == "PocketPC")
                {
                    //Can be WM2003. WM2003SE, WM5.0, WM6.0, WM6.1, WM6.1.4, WM6.5, WM6.5.3
                    if (myOSv.Version.Major == 4)
                    {
                        //WM2003 or WM2003SE or PPC2003
                        if (myOSv.Version.Minor == 20)
                        {
                            this._myOStype = OStype.WinMob2003;
                        } else if (myOSv.Version.Minor == 21)
                        {
                            this._myOStype = OStype.WinMob2003SE;
                        } else
                        {
                            this._myOStype = OStype.Unknown;
                        }
                    } else {
                        if (myOSv.Version.Major == 5)
                        {
                            //WM6.X or WM5.0
                            if (myOSv.Version.Minor == 1)
                            {
                                this._myOStype = OStype.WinMob5_0;
                            }
                            else if (myOSv.Version.Minor == 2)
                            {
                                //WM6.X
                                if (myOSv.Version.Build < 19202)
                                {
                                    this._myOStype = OStype.WinMob6_0;
                                }
                                else if (myOSv.Version.Build < 20757)
                                {
                                    this._myOStype = OStype.WinMob6_1;
                                }
                                else if (myOSv.Version.Build < 21234)
                                {
                                    this._myOStype = OStype.WinMob6_1_4;
                                }
                                else if (myOSv.Version.Build < 23090)
                                {
                                    this._myOStype = OStype.WinMob6_5;
                                }
                                else
                                {
                                    this._myOStype = OStype.WinMob6_5_3;
                                }
                            }
                            else {
                                this._myOStype = OStype.Unknown;
                            }
                            
                        } else {
                            this._myOStype = OStype.Unknown;
                        }
                    }
                }
                else
                {
                    this._myOStype = OStype.WinCE;
                }
            }
        }
        /// <summary>
        /// Returns the value fixed at construction; it is not recomputed.
        /// </summary>
        public OStype MyOStype
        {
            get { return (this._myOStype); }
        }

        // Call the SystemParametersInfo function to get the device platform
        private const int SPI_GETPLATFORMTYPE = 257;

        /// <summary>
        /// P/Invoke into the Windows CE system library; the constructor reaches it only after
        /// confirming the WinCE platform.
        /// </summary>
        [DllImport("coredll.dll")]
        static extern int SystemParametersInfo(int uiAction, int uiParam,
            StringBuilder pvParam, int fWinIni);

        private string GetPlatformType()
        {
            StringBuilder sb = new StringBuilder(256);
            // A nonzero return means success and the buffer then holds the platform name; zero
            // yields an empty string.
            if (SystemParametersInfo(SPI_GETPLATFORMTYPE, 255, sb, 0)!=0)
            {
                return (sb.ToString());
            }
            else
            {
                return ("");
            }
        }
    }
}
