/*
 * Reads a settings XML file named on the command line, checks its values, and writes them through
 * a USB RFID reader into the memory blocks of an ISO 15693 tag. ReadXML uses reflection to turn
 * each XML section into a static enable flag and each setting into a static XML_ field. Sections
 * then packs the enabled values big-endian into block buffers. Flash runs Sections twice: first
 * while newTag is still null, so it only checks values, then after the tag is found and its block
 * 0 matches, when Write also sends each buffer. Every outcome is one FlashReturnResult, which
 * serves as both the index of the printed message and the exit code.
 */
using FEDM;
using FEDM.Core;
using FEDM.Core.TagHandler;
using FEDM.TagHandlers.ISO15693;
using FEDM.TagHandlers.ISO15693.ST;
using FEDM.TagHandlers.ISO15693.TI;
using OBID;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using static CU_Power_NFCB.Program.FlashReturnResult;
using static FEDM.Core.TagHandler.TH_ISO15693_200_SM;

namespace CU_Power_NFCB
{
    internal partial class Program
    {
        /// <summary>
        /// Set only in Flash; newTag stays null until inventory finds a tag, and Write reads that
        /// null as "check only, do not write".
        /// </summary>
        public static FeUsb UsbPort;
        public static TH_ISO15693 newTag;

        static int Main(String[] args)
        {
            FlashReturnResult result = Flash(args);
            // The enum's integer value indexes FlashReturnString, so the two must stay in the same
            // order.
            Console.WriteLine(FlashReturnString[(int)result]);
            return (int)result;
        }

        static FlashReturnResult Flash(String[] args)
        {
            // The optional second argument picks a reader by 1-based position among the USB device
            // IDs; it defaults to the first.
            int feigNumber = 1;
            if (args.Length < 1 || args.Length > 2 || (args.Length == 2 && !int.TryParse(args[1], out feigNumber)))
                return Incorrect_parameter;
            XMLFilePath = args[0];
            if (!File.Exists(XMLFilePath)) return XML_File_Not_Exsit;
            FlashReturnResult result = ReadXML();
            // First pass of Sections: newTag is still null, so bad values are rejected before any
            // reader is opened.
            if (result == Success) result = Sections();
            if (result != Success) return result;

            UsbPort = new FeUsb();
            if (feigNumber < 1 || feigNumber > UsbPort.DeviceIDs.Length) return FEIG_Number_Incorrect;
            if (!reader.ConnectUSB(UsbPort.DeviceIDs[feigNumber - 1])) return Connect_FEIG_Failed;
            if ((newTag = reader.Inventory()) == null) return Tag_Not_Found;
            iBack = newTag.ReadBlocks(0x00, blockSize, WNFCBBlock00);
            // The first byte of block 0 must be 0x4E and the second gives the driver sub-type; the
            // read status in iBack is not checked here.
            if (WNFCBBlock00[0] != 0x4E) return Driver_Type_Notmatch;
            Driver_sub_TypeS_int = WNFCBBlock00[1];
            // Sub-type 1 accepts only values 1 or 2 and allows no channel-2 section, since every
            // per-channel section of Sections has a flag ending in _2.
            if (Driver_sub_TypeS_int < 1 || Driver_sub_TypeS_int > 2 || (Driver_sub_TypeS_int == 1 && (CLO_Enable_2 ||
                LampOnTime_Enable_2 || DCEmergency_Enable_2 || DALIMDL_Enable_2 || DALISetting_Enable_2 || DALIMB207_Enable_2)))
                return Driver_Sub_Type_incorrect;
            // Second pass, now with newTag set, so every fitted buffer is written. Its return
            // value is ignored, and the result depends only on TotalResult after the writes.
            Sections();
            return TotalResult ? Success : Not_Success;
        }

        /// <summary>
        /// Also serves as the list of accepted section names: any XML section whose name without _2
        /// is missing here fails as Parse_XML_Failed.
        /// </summary>
        static readonly Dictionary<String, FlashReturnResult> ParseFailed = new()
        {
            ["AOC"] = Parse_AOC_Failed, ["StartUpTime"] = Parse_StartUpTime_Failed, ["ZTV"] = Parse_ZTV_Failed,
            ["CLO"] = Parse_CLO_Failed, ["LampOnTime"] = Parse_LampOnTime_Failed, ["DCEmergency"] = Parse_DCEmergency_Failed,
            ["DALIMDL"] = Parse_DALI_MDL_Failed, ["DT8_TunableWhite"] = Parse_TunableWhite_Failed,
            ["DALISetting"] = Parse_DALI_Setting_Failed, ["DALIAddressing"] = Parse_DALI_Addressing_Failed,
            ["Corridor"] = Parse_Corridor_Failed, ["AUXPower"] = Parse_AUXPower_Failed, ["DALIMB1"] = Parse_DALIMB1_Failed,
            ["DALIMB207"] = Parse_DALIMB207_Failed,
        };

        /// <summary>
        /// Finds only static non-public fields of Program and returns null for any other name,
        /// which callers treat as an unknown section or setting.
        /// </summary>
        static FieldInfo Field(String name) => typeof(Program).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);

        // Each section of XMLFilePath sets its enable flag (channel 2's ends in _2) and fills its XML_ fields by name.
        static FlashReturnResult ReadXML()
        {
            XElement settings;
            try { settings = XElement.Load(XMLFilePath); }
            catch (XmlException) { return Parse_XML_Failed; }
            foreach (XElement section in settings.Elements())
            {
                // For example, section "CLO_2" gives name "CLO" and channel "_2", so the flag is
                // CLO_Enable_2 and a bad setting returns Parse_CLO_Failed.
                String name = section.Name.LocalName, channel = name.EndsWith("_2") ? "_2" : "";
                name = name[..^channel.Length];
                FieldInfo flag = Field(name + "_Enable" + channel);
                if (!ParseFailed.TryGetValue(name, out FlashReturnResult failed) || flag == null) return Parse_XML_Failed;
                flag.SetValue(null, true);
                foreach (XElement setting in section.Elements())
                {
                    // The channel suffix is not added here, so channel-2 settings must spell their
                    // own _2 in the element name, as in Lamp_On_Time_int_2.
                    FieldInfo field = Field("XML_" + setting.Name.LocalName);
                    if (field == null) return failed;
                    // The text is converted to the field's own type; for an int field, "abc"
                    // raises FormatException and the section's failure code is returned.
                    try { field.SetValue(null, Convert.ChangeType(setting.Value, field.FieldType)); }
                    catch (Exception e) when (e is FormatException || e is OverflowException) { return failed; }
                    // These flags record that a given setting appeared in the XML. Sections writes
                    // the DC emergency blocks and the light distribution block only when they are
                    // set.
                    DCEmergency_Enable_Enable |= field.Name == "XML_DC_EmergencyEnable_int";
                    DCEmergency_Enable_Enable_2 |= field.Name == "XML_DC_EmergencyEnable_int_2";
                    DCEmergency_Enable_Level |= field.Name == "XML_DC_EmergencyLevel_int";
                    DCEmergency_Enable_Level_2 |= field.Name == "XML_DC_EmergencyLevel_int_2";
                    DALIMB1_LightDistribution_Enable |= field.Name == "XML_LightDistribution_string";
                }
            }
            return Success;
        }

        // Puts each value big-endian into size bytes of buffer, one after the other from offset; answers whether all fitted.
        static Boolean Put(Byte[] buffer, int offset, int size, params UInt64[] values)
        {
            Boolean fitted = true;
            foreach (UInt64 value in values)
            {
                UInt64 rest = value;
                // Fills from the last byte backwards. For example, 0x1234 with size 2 at offset 2
                // gives buffer[3]=0x34, buffer[2]=0x12 and rest 0, so it fits. 300 with size 1
                // stores 0x2C and leaves rest 1, so it does not fit, though the byte is still
                // written.
                for (int i = offset + size - 1; i >= offset; i--, rest >>= 8) buffer[i] = (Byte)rest;
                fitted &= rest == 0;
                offset += size;
            }
            return fitted;
        }

        // Puts text as ASCII into buffer from offset; answers whether it fitted in size bytes.
        static Boolean Put(Byte[] buffer, int offset, int size, String text)
        {
            // Nothing is written when the text is rejected. Bytes of the field past the text's
            // length keep whatever the buffer already held.
            if (text.Length > size || text.Any(c => c > 127)) return false;
            Encoding.ASCII.GetBytes(text).CopyTo(buffer, offset);
            return true;
        }

        // Once newTag is found, writes the filled buffer at block when its values fitted; answers whether they did.
        static Boolean Write(UInt32 block, Byte[] buffer, Boolean fitted)
        {
            // A write that returns non-zero clears TotalResult but does not change the returned
            // value, so it never triggers an out-of-range result.
            if (fitted && newTag != null)
            {
                iBack = newTag.WriteBlocks(block, blockSize, buffer);
                TotalResult &= iBack == 0;
            }
            return fitted;
        }

        // Fills and checks the buffers of every enabled section; once newTag is found, writes them too.
        static FlashReturnResult Sections()
        {
            Byte[] b;
            // && short-circuits, so an AOC above BinfileAOC_Max_NFCB fails without calling Put.
            if (AOC_Enable && !Write(0x10, WriteAOC, XML_AOC_Value_int <= BinfileAOC_Max_NFCB && Put(WriteAOC, 2, 2, XML_AOC_Value_int)))
                return AOC_Out_Of_Range;
            if (StartUpTime_Enable && !Write(0x11, WriteStartUpTime, Put(WriteStartUpTime, 2, 2, XML_StartUpTime_Value_int)))
                return StartUpTime_Out_Of_Range;
            if (ZTV_Enable && !Write(0x12, WriteZTV, Put(WriteZTV, 3, 1, XML_ZTV_Value_int))) return ZTV_Out_Of_Range;
            if (AUXPower_Enable && !Write(0x13, WriteAUXPower, Put(WriteAUXPower, 3, 1, XML_AUXPower_int))) return AUXPower_Out_Of_Range;
            // Seven 2-byte values fill bytes 0 to 13 of a new 16-byte buffer, written to block
            // 0x14.
            if (DT8_TunableWhite_Enable && !Write(0x14, b = new Byte[16], XML_WarmAOC_int <= BinfileAOC_Max_NFCB &&
                XML_CoolAOC_int <= BinfileAOC_Max_NFCB && Put(b, 0, 2, XML_WarmAOC_int, XML_CoolAOC_int, XML_PhysicalWarmest_int,
                XML_PhysicalCoolest_int, XML_TcWarmest_int, XML_TcCoolest_int, XML_DT8OperationMode_int)))
                return TunableWhite_Out_Of_Range;
            if (DALIAddressing_Enable)
            {
                UInt64[] addresses = { XML_ShortAddress_Channel1_int, XML_ShortAddress_Channel2_int, XML_ShortAddress_Channel3_int,
                    XML_ShortAddress_Channel4_int, XML_GroupAddress_Channel1_int, XML_GroupAddress_Channel2_int,
                    XML_GroupAddress_Channel3_int, XML_GroupAddress_Channel4_int };
                // Short addresses must be 0 to 63 and group addresses 0 to 15; 255 is accepted in
                // both.
                if (addresses[..4].Any(a => a > 63 && a != 255)) return DALI_ShortAddress_Out_Of_Range;
                if (addresses[4..].Any(a => a > 15 && a != 255)) return DALI_GroupAddress_Out_Of_Range;
                // After the checks above, every address is at most 255, so each fits in one byte
                // and the return value of Write is not needed.
                Write(0x18, b = new Byte[8], Put(b, 0, 1, addresses));
            }
            // Thirteen 2-byte values take bytes 0 to 25 of the 28-byte buffer.
            if (Corridor_Enable && !Write(0x1A, b = new Byte[28], Put(b, 0, 2, XML_Corridor_Enable_int,
                XML_Corridor_LockIntoCorridorMode_int, XML_Corridor_FadeOnTime_int, XML_Corridor_OnLevel1_int,
                XML_Corridor_RunOnTime1_int, XML_Corridor_FadeDownTime1_int, XML_Corridor_OnLevel2_int, XML_Corridor_RunOnTime2_int,
                XML_Corridor_FadeDownTime2_int, XML_Corridor_OnLevel3_int, XML_Corridor_RunOnTime3_int,
                XML_Corridor_FadeDownTime3_int, XML_Corridor_OnLevel4_int)))
                return Corridor_Out_Of_Range;
            // Layout: GTIN 0-5, number 6-13, format 14-15, year 16, week 17, four power and
            // voltage values 18-25, light output 26-28, CRI 29, CCT 30-31, distribution type 32,
            // colour text 33-56, identification text 57-116. The chain stops at the first value
            // that does not fit.
            if (DALIMB1_Enable && !Write(0x70, DALIMB1, Put(DALIMB1, 0, 6, XML_LuminaireManufacturerGTIN_ulong) &&
                Put(DALIMB1, 6, 8, XML_LuminaireManufacturerNumber_ulong) && Put(DALIMB1, 14, 2, XML_ContentFormatID_int) &&
                Put(DALIMB1, 16, 1, XML_LuminaireYearOfManufacture_int, XML_LuminaireWeekOfManufacture_int) &&
                Put(DALIMB1, 18, 2, XML_NominalInputPower_int, XML_PowerAtMinimumDimLevel_int, XML_NominalMinimumACMainsVoltage_int,
                    XML_NominalMaximumACMainsVoltage_int) && Put(DALIMB1, 26, 3, XML_NominalLightOutput_int) &&
                Put(DALIMB1, 29, 1, XML_CRI_int) && Put(DALIMB1, 30, 2, XML_CCT_int) && Put(DALIMB1, 32, 1, XML_LightDistributionType_int) &&
                Put(DALIMB1, 33, 24, XML_LuminaireColor_string) && Put(DALIMB1, 57, 60, XML_LuminaireIdetification_sting)))
                return DALIMB1_Out_Of_Range;
            if (DALIMB1_LightDistribution_Enable && !Write(0x8E, DALIMBLightDistribution,
                Put(DALIMBLightDistribution, 0, 24, XML_LightDistribution_string)))
                return DALIMB1_Out_Of_Range;

            foreach (String c in new[] { "", "_2" })
            {
                // Channel 1 uses blocks from 0x30 and channel 2 from 0x50. The sections below sit
                // at fixed offsets +0, +1, +2, +3, +4, +7 and +0x0A.
                UInt32 at = c == "" ? 0x30u : 0x50u;
                Boolean On(String flag) => (Boolean)Field(flag + c).GetValue(null);
                Byte[] Buffer(String name) => (Byte[])Field(name + c).GetValue(null);
                // These helpers add the channel suffix to each name, so "Lamp_On_Time_int" reads
                // XML_Lamp_On_Time_int_2 on channel 2.
                UInt64[] Values(params String[] names) => names.Select(n => Convert.ToUInt64(Field("XML_" + n + c).GetValue(null))).ToArray();

                if (On("LampOnTime_Enable") && !Write(at, b = Buffer("WriteLampOnTime"), Put(b, 1, 3, Values("Lamp_On_Time_int"))))
                    return LampOnTime_Out_Of_Range;
                // Both flags are required: the section must be present and its XML must have
                // included the matching DC emergency setting.
                if (On("DCEmergency_Enable") && On("DCEmergency_Enable_Enable") && !Write(at + 1, b = Buffer("WriteDCEmergencyEnable"),
                    Put(b, 1, 1, Values("DC_EmergencyEnable_int", "DC_EmergencyDCLightLevelLocked_int", "DC_EmergencyDALIParameterLocked_int"))))
                    return DCEmergency_Out_Of_Range;
                if (On("DCEmergency_Enable") && On("DCEmergency_Enable_Level") && !Write(at + 2, b = Buffer("WriteDCEmergencyLevel"),
                    Put(b, 3, 1, Values("DC_EmergencyLevel_int"))))
                    return DCEmergency_Out_Of_Range;
                if (On("DALIMDL_Enable") && !Write(at + 3, b = Buffer("WriteDALIDML"),
                    Put(b, 0, 1, Values("DMDL_enable_int", "DMinDL_level_int", "DMaxDL_level_int"))))
                    return DALI_MDL_Out_Of_Range;
                // Five settings take bytes 0 to 4. Only channel 1 adds the two 2-byte colour
                // temperatures at 5 to 8, because on "_2" the c != "" test is already true.
                if (On("DALISetting_Enable") && !Write(at + 4, b = new Byte[12], Put(b, 0, 1, Values("DimmingCurve_int", "FadeTime_int",
                    "FadeRate_int", "PowerOnLevel_int", "SystemFailureLevel_int")) && (c != "" ||
                    Put(b, 5, 2, XML_PowerOnColourTemperature_int, XML_SystemFailureColourTemperature_int))))
                    return DALI_Setting_Out_Of_Range;
                // The channel-specific life and starts values are chosen explicitly, while the
                // reference temperature and the DALIMB207 buffer are shared by both channels.
                if (On("DALIMB207_Enable") && !Write(at + 7, DALIMB207, Put(DALIMB207, 0, 1, c == "" ? XML_RatedMedianUsefulLifeOfLuminaire_int
                    : XML_RatedMedianUsefulLifeOfLuminaire_2_int, XML_InternalControlGearReferenceTemperature_int) && Put(DALIMB207, 2, 3,
                    c == "" ? XML_RatedMedianUsefulLightSourceStarts_int : XML_RatedMedianUsefulLightSourceStarts_2_int)))
                    return DALIMB207_Out_Of_Range;
                if (On("CLO_Enable"))
                {
                    UInt64[] times = Values(Enumerable.Range(1, 16).Select(i => $"CLO_Time{i}_int").ToArray()),
                             percentages = Values(Enumerable.Range(1, 16).Select(i => $"CLO_Percentage{i}_int").ToArray());
                    // Time 1 must be 0, and later times must rise strictly until the first zero
                    // entry. For example, 0,10,20,0 stops checking at index 3, while 0,10,5 fails.
                    if (times[0] != 0) return CLO_Time1_Not_Zero;
                    for (int i = 1; i < 16 && times[i] != 0; i++)
                        if (times[i] <= times[i - 1]) return CLO_Time_Not_Increase;
                    Boolean fitted = Put(b = new Byte[68], 3, 1, Values("CLO_Enable_int"));
                    // Each entry takes 4 bytes: the time at 4i+4, the percentage at 4i+6, and byte
                    // 4i+7 left zero. Entry 15 ends at byte 67. & rather than && lets every entry
                    // be written even after one fails to fit.
                    for (int i = 0; i < 16; i++) fitted &= Put(b, 4 * i + 4, 2, times[i]) & Put(b, 4 * i + 6, 1, percentages[i]);
                    if (!Write(at + 0x0A, b, fitted)) return CLO_Out_Of_Range;
                }
            }
            return Success;
        }
    }
}
