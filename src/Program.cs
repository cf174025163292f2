using FEDM;
using FEDM.Core;
using FEDM.Core.TagHandler;
using FEDM.TagHandlers.ISO15693;
using FEDM.TagHandlers.ISO15693.ST;
using FEDM.TagHandlers.ISO15693.TI;
using OBID;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using static CU_Power_NFCB.Program;
using static CU_Power_NFCB.Program.FlashReturnResult;
using static FEDM.Core.TagHandler.TH_ISO15693_200_SM;

namespace CU_Power_NFCB
{
    internal partial class Program
    {
        public static FeUsb UsbPort;
        public static TH_ISO15693 newTag;

        static int Main(String[] args)
        {
            FlashReturnResult result = Flash(args);
            Console.WriteLine(FlashReturnString[(int)result]);
            return (int)result;
        }

        static FlashReturnResult Flash(String[] args)
        {
            int feigNumber = 1;
            if (args.Length < 1 || args.Length > 2 || (args.Length == 2 && !int.TryParse(args[1], out feigNumber)))
                return Incorrect_parameter;
            XMLFilePath = args[0];
            if (!File.Exists(XMLFilePath)) return XML_File_Not_Exsit;
            try { XElement.Load(XMLFilePath); }
            catch (XmlException) { return Parse_XML_Failed; }

            UsbPort = new FeUsb();
            if (feigNumber < 1 || feigNumber > UsbPort.DeviceIDs.Length) return FEIG_Number_Incorrect;
            if (!reader.ConnectUSB(UsbPort.DeviceIDs[feigNumber - 1])) return Connect_FEIG_Failed;
            if ((newTag = reader.Inventory()) == null) return Tag_Not_Found;
            iBack = newTag.ReadBlocks(0x00, blockSize, WNFCBBlock00);
            if (WNFCBBlock00[0] != 0x4E) return Driver_Type_Notmatch;
            Driver_sub_TypeS_int = WNFCBBlock00[1];
            if (Driver_sub_TypeS_int < 1 || Driver_sub_TypeS_int > 2) return Driver_Sub_Type_incorrect;
            return TotalResult ? Success : Not_Success;
        }
    }
}
