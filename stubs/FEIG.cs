// Stand-in for FEIG's OBID SDK and its USB RFID reader, a device that no registry serves: only the
// namespaces that Program's using lines name and the members that Program calls. One reader is on USB;
// the ISO 15693 transponder in its field is the file that the environment variable FEIG_TAG names,
// 4 bytes a block; no such file means no transponder in the field.
namespace FEDM.TagHandlers.ISO15693.ST { }
namespace FEDM.TagHandlers.ISO15693.TI { }
namespace FEDM.Components.MediumModuleTagHandler { }
namespace FEDM.Components.TagObjectTagHandler { }
namespace FEDM.Components.EPCG2TagHandler { }
namespace FEDM.Components.LegicTagHandler { }

namespace OBID
{
    // The USB port: made, it has scanned the readers attached, by device ID.
    public class FeUsb
    {
        public readonly UInt32[] DeviceIDs = { 1 };
    }
}

namespace FEDM.Core
{
    using FEDM.Core.TagHandler;

    public class ReaderModule
    {
        // Connects to a reader found on USB; false when no such reader is there.
        public Boolean ConnectUSB(UInt32 deviceID) => new OBID.FeUsb().DeviceIDs.Contains(deviceID);

        // The transponder in the reader's field, or null when there is none.
        public TH_ISO15693 Inventory()
        {
            String path = Environment.GetEnvironmentVariable("FEIG_TAG");
            return File.Exists(path) ? new TH_ISO15693(path) : null;
        }
    }
}

namespace FEDM.Core.TagHandler
{
    public class TH_ISO15693
    {
        readonly String path;

        public TH_ISO15693(String path) { this.path = path; }

        // Reads or writes data.Length bytes from block firstBlock on; answers 0 when done and
        // 0x10 (block not available) past the end of the memory.
        public UInt32 ReadBlocks(UInt32 firstBlock, UInt32 blockSize, Byte[] data) => Blocks(firstBlock, blockSize, data, false);

        public UInt32 WriteBlocks(UInt32 firstBlock, UInt32 blockSize, Byte[] data) => Blocks(firstBlock, blockSize, data, true);

        UInt32 Blocks(UInt32 firstBlock, UInt32 blockSize, Byte[] data, Boolean write)
        {
            using FileStream memory = File.Open(path, FileMode.Open);
            memory.Position = firstBlock * blockSize;
            if (memory.Position + data.Length > memory.Length) return 0x10;
            if (write) memory.Write(data); else memory.ReadExactly(data);
            return 0;
        }
    }

    public class TH_ISO15693_200_SM { }
}
