using FEDM;
using FEDM.Core;
using FEDM.Core.TagHandler;
using FEDM.TagHandlers.ISO15693;
using FEDM.TagHandlers.ISO15693.ST;
using FEDM.TagHandlers.ISO15693.TI;
using OBID;
using System.Xml.Serialization;
using static CU_Power_NFCB.Program;
using static FEDM.Core.TagHandler.TH_ISO15693_200_SM;

namespace CU_Power_NFCB
{
    internal partial class Program
    {
        public static FeUsb UsbPort;
        public static TH_ISO15693 newTag;
    }
}
