// Stand-in for the outside API's directory helper.
using System;

namespace NationalInstruments.VeriStand.Internal
{
    public static class DirectoryUtilities
    {
        public static string InstallationDirectory
        {
            get { return AppContext.BaseDirectory; }
        }
    }
}
