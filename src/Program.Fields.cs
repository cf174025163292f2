/*
 * Static state shared by every part of the partial Program class, all held in one place. It holds
 * one reader module from the FEDM library and a large set of unsigned setting values with
 * defaults. It also holds fixed-size byte buffers pre-filled with 0xFF or zero, Boolean enable
 * flags that all start false, and a result-code enum with a parallel array of display strings.
 * Because every member is static, one copy exists for the whole process. Any method that assigns a
 * field changes what every later reader of that field sees.
 */
using FEDM.Core;
using FEDM.Components.MediumModuleTagHandler;
using FEDM.Components.TagObjectTagHandler;
using FEDM.Components.EPCG2TagHandler;
using FEDM.Components.LegicTagHandler;
using System;

namespace CU_Power_NFCB
{
    partial class Program
    {
        /// <summary>
        /// One ReaderModule instance, created by the static initializer before Program's static
        /// members are first used, and public so code outside Program reaches the same object.
        /// </summary>
        public static ReaderModule reader = new ReaderModule();

        /// <summary>
        /// Unsigned 32-bit settings, so no negative value can be stored. Most start at 0, but a few
        /// have non-zero defaults: the max level fields are 255, every short and group address is
        /// 255, fade rate is 7, power-on and system-failure levels are 254 and the colour
        /// temperatures are 4000. The corridor values step down 100, 60, 10, 0 with 300 run-on and
        /// 30 fade-down. The unsuffixed set is repeated with an _2 suffix, and the 16 time and
        /// percentage pairs come once in each set. The _2 set has no colour temperature fields.
        /// </summary>
        static UInt32 XML_AOC_Value_int = 0, XML_StartUpTime_Value_int = 0, XML_ZTV_Value_int = 0,
                      XML_CLO_Enable_int = 0,
                      XML_CLO_Time1_int = 0, XML_CLO_Percentage1_int = 0,
                      XML_CLO_Time2_int = 0, XML_CLO_Percentage2_int = 0,
                      XML_CLO_Time3_int = 0, XML_CLO_Percentage3_int = 0,
                      XML_CLO_Time4_int = 0, XML_CLO_Percentage4_int = 0,
                      XML_CLO_Time5_int = 0, XML_CLO_Percentage5_int = 0,
                      XML_CLO_Time6_int = 0, XML_CLO_Percentage6_int = 0,
                      XML_CLO_Time7_int = 0, XML_CLO_Percentage7_int = 0,
                      XML_CLO_Time8_int = 0, XML_CLO_Percentage8_int = 0,
                      XML_CLO_Time9_int = 0, XML_CLO_Percentage9_int = 0,
                      XML_CLO_Time10_int = 0, XML_CLO_Percentage10_int = 0,
                      XML_CLO_Time11_int = 0, XML_CLO_Percentage11_int = 0,
                      XML_CLO_Time12_int = 0, XML_CLO_Percentage12_int = 0,
                      XML_CLO_Time13_int = 0, XML_CLO_Percentage13_int = 0,
                      XML_CLO_Time14_int = 0, XML_CLO_Percentage14_int = 0,
                      XML_CLO_Time15_int = 0, XML_CLO_Percentage15_int = 0,
                      XML_CLO_Time16_int = 0, XML_CLO_Percentage16_int = 0,

                      XML_CLO_Enable_int_2 = 0,
                      XML_CLO_Time1_int_2 = 0, XML_CLO_Percentage1_int_2 = 0,
                      XML_CLO_Time2_int_2 = 0, XML_CLO_Percentage2_int_2 = 0,
                      XML_CLO_Time3_int_2 = 0, XML_CLO_Percentage3_int_2 = 0,
                      XML_CLO_Time4_int_2 = 0, XML_CLO_Percentage4_int_2 = 0,
                      XML_CLO_Time5_int_2 = 0, XML_CLO_Percentage5_int_2 = 0,
                      XML_CLO_Time6_int_2 = 0, XML_CLO_Percentage6_int_2 = 0,
                      XML_CLO_Time7_int_2 = 0, XML_CLO_Percentage7_int_2 = 0,
                      XML_CLO_Time8_int_2 = 0, XML_CLO_Percentage8_int_2 = 0,
                      XML_CLO_Time9_int_2 = 0, XML_CLO_Percentage9_int_2 = 0,
                      XML_CLO_Time10_int_2 = 0, XML_CLO_Percentage10_int_2 = 0,
                      XML_CLO_Time11_int_2 = 0, XML_CLO_Percentage11_int_2 = 0,
                      XML_CLO_Time12_int_2 = 0, XML_CLO_Percentage12_int_2 = 0,
                      XML_CLO_Time13_int_2 = 0, XML_CLO_Percentage13_int_2 = 0,
                      XML_CLO_Time14_int_2 = 0, XML_CLO_Percentage14_int_2 = 0,
                      XML_CLO_Time15_int_2 = 0, XML_CLO_Percentage15_int_2 = 0,
                      XML_CLO_Time16_int_2 = 0, XML_CLO_Percentage16_int_2 = 0,

                      XML_Lamp_On_Time_int = 0,
                      XML_DC_EmergencyEnable_int = 0, XML_DC_EmergencyLevel_int = 0,
                      XML_DC_EmergencyDCLightLevelLocked_int = 0,
                      XML_DC_EmergencyDALIParameterLocked_int = 0,
                      XML_DMDL_enable_int = 0, XML_DMinDL_level_int = 0, XML_DMaxDL_level_int = 255,

                      XML_Lamp_On_Time_int_2 = 0,
                      XML_DC_EmergencyEnable_int_2 = 0, XML_DC_EmergencyLevel_int_2 = 0,
                      XML_DC_EmergencyDCLightLevelLocked_int_2 = 0,
                      XML_DC_EmergencyDALIParameterLocked_int_2 = 0,
                      XML_DMDL_enable_int_2 = 0, XML_DMinDL_level_int_2 = 0, XML_DMaxDL_level_int_2 = 255,

                      XML_WarmAOC_int = 0, XML_CoolAOC_int = 0,

                      XML_PhysicalWarmest_int = 0, XML_PhysicalCoolest_int = 0,
                      XML_TcWarmest_int = 0, XML_TcCoolest_int = 0,
                      XML_DT8OperationMode_int = 0,

                      XML_ShortAddress_Channel1_int = 255, XML_ShortAddress_Channel2_int = 255,
                      XML_ShortAddress_Channel3_int = 255, XML_ShortAddress_Channel4_int = 255,

                      XML_GroupAddress_Channel1_int = 255, XML_GroupAddress_Channel2_int = 255,
                      XML_GroupAddress_Channel3_int = 255, XML_GroupAddress_Channel4_int = 255,

                      XML_DimmingCurve_int = 0, XML_FadeTime_int = 0, XML_FadeRate_int = 7,
                      XML_PowerOnLevel_int = 254, XML_PowerOnColourTemperature_int = 4000,
                      XML_SystemFailureLevel_int = 254,
                      XML_SystemFailureColourTemperature_int = 4000,

                      XML_DimmingCurve_int_2 = 0, XML_FadeTime_int_2 = 0, XML_FadeRate_int_2 = 7,
                      XML_PowerOnLevel_int_2 = 254, XML_SystemFailureLevel_int_2 = 254,

                      XML_Corridor_Enable_int = 0, XML_Corridor_LockIntoCorridorMode_int = 0,
                      XML_Corridor_FadeOnTime_int = 0,

                      XML_Corridor_OnLevel1_int = 100, XML_Corridor_RunOnTime1_int = 300,
                      XML_Corridor_FadeDownTime1_int = 30,

                      XML_Corridor_OnLevel2_int = 60, XML_Corridor_RunOnTime2_int = 300,
                      XML_Corridor_FadeDownTime2_int = 30,

                      XML_Corridor_OnLevel3_int = 10, XML_Corridor_RunOnTime3_int = 300,
                      XML_Corridor_FadeDownTime3_int = 30,

                      XML_Corridor_OnLevel4_int = 0,

                      XML_AUXPower_int = 0;

        /// <summary>
        /// The only two settings declared as UInt64, so they can hold values above the 32-bit limit
        /// of 4,294,967,295, up to 2^64 - 1.
        /// </summary>
        static UInt64 XML_LuminaireManufacturerGTIN_ulong = 0, XML_LuminaireManufacturerNumber_ulong = 0;

        /// <summary>
        /// A further block of UInt32 values, all starting at 0 with no non-zero defaults.
        /// </summary>
        static UInt32 XML_ContentFormatID_int = 0, XML_LuminaireYearOfManufacture_int = 0, XML_LuminaireWeekOfManufacture_int = 0,
             XML_NominalInputPower_int = 0, XML_PowerAtMinimumDimLevel_int = 0, XML_NominalMinimumACMainsVoltage_int = 0,
             XML_NominalMaximumACMainsVoltage_int = 0, XML_NominalLightOutput_int = 0,
             XML_CRI_int = 0, XML_CCT_int = 0, XML_LightDistributionType_int = 0;

        /// <summary>
        /// Initialised to "" rather than left null, so reading or measuring them before assignment
        /// does not throw a null reference exception.
        /// </summary>
        static String XML_LuminaireColor_string = "", XML_LuminaireIdetification_sting = "", XML_LightDistribution_string = "";

        /// <summary>
        /// The _2 variants here put the suffix before _int, unlike the _int_2 naming above; the
        /// names must be used exactly as declared.
        /// </summary>
        static UInt32 XML_RatedMedianUsefulLifeOfLuminaire_int = 0, XML_InternalControlGearReferenceTemperature_int = 0,
                      XML_RatedMedianUsefulLightSourceStarts_int = 0, XML_RatedMedianUsefulLifeOfLuminaire_2_int = 0,
                      XML_RatedMedianUsefulLightSourceStarts_2_int = 0;

        /// <summary>
        /// Signed int, unlike the UInt32 setting fields around it.
        /// </summary>
        static int Driver_sub_TypeS_int = 0;

        static String XMLFilePath = "";

        /// <summary>
        /// Each buffer is exactly 4 bytes, matching blockSize below, and starts with every byte set
        /// to 0xFF.
        /// </summary>
        static Byte[] WriteAOC = { 0xFF, 0xFF, 0xFF, 0xFF };
        static Byte[] WriteStartUpTime = { 0xFF, 0xFF, 0xFF, 0xFF };
        static Byte[] WriteZTV = { 0xFF, 0xFF, 0xFF, 0xFF };
        /// <summary>
        /// Unlike its neighbours, this buffer starts with its last two bytes as 0x00 and only its
        /// first two as 0xFF.
        /// </summary>
        static Byte[] WriteDCEmergencyEnable = { 0xFF, 0xFF, 0x00, 0x00 };
        static Byte[] WriteDCEmergencyLevel = { 0xFF, 0xFF, 0xFF, 0xFF };
        static Byte[] WriteLampOnTime = { 0xFF, 0xFF, 0xFF, 0xFF };
        static Byte[] WriteDALIDML = { 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// The _2 buffers copy the first set byte for byte, including the 0x00 tail on the
        /// emergency-enable buffer.
        /// </summary>
        static Byte[] WriteDCEmergencyEnable_2 = { 0xFF, 0xFF, 0x00, 0x00 };
        static Byte[] WriteDCEmergencyLevel_2 = { 0xFF, 0xFF, 0xFF, 0xFF };
        static Byte[] WriteLampOnTime_2 = { 0xFF, 0xFF, 0xFF, 0xFF };
        static Byte[] WriteDALIDML_2 = { 0xFF, 0xFF, 0xFF, 0xFF };

        static Byte[] WriteAUXPower = { 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// 120 zero bytes, which is 30 blocks at the 4-byte blockSize.
        /// </summary>
        static Byte[] DALIMB1 = new Byte[120];
        /// <summary>
        /// 24 zero bytes, which is 6 blocks of 4.
        /// </summary>
        static Byte[] DALIMBLightDistribution = new Byte[24];
        /// <summary>
        /// 8 bytes, or 2 blocks of 4, all starting at 0xFF rather than zero.
        /// </summary>
        static Byte[] DALIMB207 = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// Starts true and has no reset to true anywhere in this class, so it keeps whatever value
        /// was last assigned to it.
        /// </summary>
        static Boolean TotalResult = true;
        /// <summary>
        /// blockSize is 4, matching the length of the 4-byte write buffers; iBack starts at 0xFF,
        /// which is 255.
        /// </summary>
        static UInt32 blockSize = 4, iBack = 0xFF;
        static int address = 0;

        /// <summary>
        /// Every enable flag in this and the following groups starts false, so a feature counts as
        /// off until code sets its flag.
        /// </summary>
        static Boolean AOC_Enable = false;
        static Boolean StartUpTime_Enable = false;
        static Boolean ZTV_Enable = false;
        static Boolean CLO_Enable = false;
        static Boolean LampOnTime_Enable = false;
        static Boolean DCEmergency_Enable = false;
        static Boolean DCEmergency_Enable_Enable = false;
        static Boolean DCEmergency_Enable_Level = false;
        static Boolean DALIMDL_Enable = false;

        /// <summary>
        /// Second-set flags, parallel to the unsuffixed ones above except that no AOC, start-up
        /// time or ZTV flag has an _2 copy.
        /// </summary>
        static Boolean CLO_Enable_2 = false;
        static Boolean LampOnTime_Enable_2 = false;
        static Boolean DCEmergency_Enable_2 = false;
        static Boolean DCEmergency_Enable_Enable_2 = false;
        static Boolean DCEmergency_Enable_Level_2 = false;
        static Boolean DALIMDL_Enable_2 = false;

        /// <summary>
        /// Single flags with no _2 counterpart.
        /// </summary>
        static Boolean CLONFCB_Enable = false;
        static Boolean LampOnTimeNFCB_Enable = false;
        static Boolean DT8_TunableWhite_Enable = false;
        static Boolean DALISetting_Enable = false;
        static Boolean DALISetting_Enable_2 = false;
        static Boolean DALIAddressing_Enable = false;
        static Boolean Corridor_Enable = false;
        static Boolean AUXPower_Enable = false;

        /// <summary>
        /// One flag per DALIMB buffer above, plus an _2 copy for DALIMB207 only.
        /// </summary>
        static Boolean DALIMB1_Enable = false;
        static Boolean DALIMB1_LightDistribution_Enable = false;
        static Boolean DALIMB207_Enable = false;
        static Boolean DALIMB207_Enable_2 = false;

        /// <summary>
        /// Four zero-filled 4-byte blocks, one per hex-suffixed block name (00, 01, 02, 0A).
        /// </summary>
        static Byte[] WNFCBBlock00 = new Byte[4];
        static Byte[] WNFCBBlock01 = new Byte[4];
        static Byte[] WNFCBBlock02 = new Byte[4];
        static Byte[] WNFCBBlock0A = new Byte[4];

        /// <summary>
        /// Signed int with a default of 1000.
        /// </summary>
        static int BinfileAOC_Max_NFCB = 1000;

        /// <summary>
        /// The flag starts false and both int bounds start at 0, so min and max are equal until
        /// assigned.
        /// </summary>
        static Boolean DT8_TunableWhite_WriteCT = false;
        static int DT8_TunableWhite_DT6Min = 0, DT8_TunableWhite_DT6Max = 0;

        /// <summary>
        /// Result codes with explicit, contiguous values 0 to 40, so casting a value to int gives a
        /// valid index into FlashReturnString.
        /// </summary>
        public enum FlashReturnResult
        {
            /// <summary>
            /// Zero is the only success code; every other member names a failure or a rejected
            /// input.
            /// </summary>
            Success = 0,
            Not_Success = 1,
            Incorrect_parameter = 2,
            XML_File_Not_Exsit = 3,
            Parse_XML_Failed = 4,
            Connect_FEIG_Failed = 5,
            Tag_Not_Found = 6,
            Driver_Type_Notmatch = 7,
            Driver_Sub_Type_incorrect = 8,
            Parse_AOC_Failed = 9,
            AOC_Out_Of_Range = 10,
            Parse_ZTV_Failed = 11,
            ZTV_Out_Of_Range = 12,
            Parse_CLO_Failed = 13,
            CLO_Out_Of_Range = 14,
            CLO_Time1_Not_Zero = 15,
            CLO_Time_Not_Increase = 16,
            Parse_DCEmergency_Failed = 17,
            DCEmergency_Out_Of_Range = 18,
            Parse_LampOnTime_Failed = 19,
            LampOnTime_Out_Of_Range = 20,
            Parse_DALI_MDL_Failed = 21,
            DALI_MDL_Out_Of_Range = 22,
            Parse_TunableWhite_Failed = 23,
            TunableWhite_Out_Of_Range = 24,
            Parse_DALI_Addressing_Failed = 25,
            DALI_ShortAddress_Out_Of_Range = 26,
            DALI_GroupAddress_Out_Of_Range = 27,
            Parse_DALI_Setting_Failed = 28,
            DALI_Setting_Out_Of_Range = 29,
            Parse_Corridor_Failed = 30,
            Corridor_Out_Of_Range = 31,
            FEIG_Number_Incorrect = 32,
            Parse_AUXPower_Failed = 33,
            AUXPower_Out_Of_Range = 34,
            Parse_StartUpTime_Failed = 35,
            StartUpTime_Out_Of_Range = 36,
            Parse_DALIMB1_Failed = 37,
            DALIMB1_Out_Of_Range = 38,
            Parse_DALIMB207_Failed = 39,
            DALIMB207_Out_Of_Range = 40,

        }

        /// <summary>
        /// The 41 strings are matched to the enum by position, not by name, so
        /// FlashReturnString[(int)code] gives the text. For example, AOC_Out_Of_Range = 10 gives
        /// index 10, "AOC_Out_Of_Range". A member added to the enum needs its string inserted at
        /// the same position, or every later lookup shifts.
        /// </summary>
        public static String[] FlashReturnString = new String[]{
        "Success",
        "Not_Success",
        "Incorrect_parameter",
        "XML_File_Not_Exsit",

        "Parse_XML_Failed",
        "Connect_FEIG_Failed",
        "Tag_Not_Found",
        "Driver_Type_Notmatch",

        "Driver_Sub_Type_incorrect",
        "Parse_AOC_Failed",
        "AOC_Out_Of_Range",
        "Parse_ZTV_Failed",

        "ZTV_Out_Of_Range",
        "Parse_CLO_Failed",
        "CLO_Out_Of_Range",
        "CLO_Time1_Not_Zero",

        "CLO_Time_Not_Increase",
        "Parse_DCEmergency_Failed",
        "DCEmergency_Out_Of_Range",
        "Parse_LampOnTime_Failed",

        "LampOnTime_Out_Of_Range",
        "Parse_DALI_MDL_Failed",
        "DALI_MDL_Out_Of_Range",
        "Parse_TunableWhite_Failed",

        "TunableWhite_Out_Of_Range",
        "Parse_DALI_Addressing_Failed",
        "DALI_ShortAddress_Out_Of_Range",
        "DALI_GroupAddress_Out_Of_Rang",

        "Parse_DALI_Setting_Failed",
        "DALI_Setting_Out_Of_Range",
        "Parse_Corridor_Failed",
        "Corridor_Out_Of_Range",

        "FEIG_Number_Incorrect",
        "Parse_AUXPower_Failed",
        "AUXPower_Out_Of_Range",
        "Parse_StartUpTime_Failed",

        "StartUpTime_Out_Of_Range",
        "Parse_DALIMB1_Failed",
        "DALIMB1_Out_Of_Range",
        "Parse_DALIMB207_Failed",

        "DALIMB207_Out_Of_Range"};
    }
}
