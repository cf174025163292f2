using System.Diagnostics;
using Xunit;

public class ProgramTests
{
    // A stand-in transponder of 2048 bytes: block 0 holds the driver type and sub type, the rest 0xFF.
    static Byte[] Tag(Byte type = (Byte)'N', Byte subType = 1, int size = 2048)
    {
        // Block 0 is the first 4 bytes, so the driver type sits at byte 0 and the sub type at byte
        // 1.
        Byte[] tag = Enumerable.Repeat((Byte)0xFF, size).ToArray();
        tag[0] = type;
        tag[1] = subType;
        return tag;
    }

    // Runs the built program as its users do, in a folder of its own holding settings.xml and, unless
    // tag is null, the tag file that FEIG_TAG names; answers the line it printed, checked against its
    // exit code, and the tag file afterwards.
    static (String line, Byte[] tag) Run(String xml, Byte[] tag, params String[] args)
    {
        String dir = Directory.CreateTempSubdirectory().FullName, tagFile = Path.Combine(dir, "tag.bin");
        File.WriteAllText(Path.Combine(dir, "settings.xml"), xml);
        if (tag != null) File.WriteAllBytes(tagFile, tag);
        // The working folder is dir, so a relative argument such as "settings.xml" resolves to the
        // file written just above.
        ProcessStartInfo start = new("dotnet", [Path.Combine(AppContext.BaseDirectory, "CU_Power_NFCB.dll"), .. args])
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
            Environment = { ["FEIG_TAG"] = tagFile },
        };
        using Process program = Process.Start(start);
        // Output is read to the end before WaitForExit, so a full pipe buffer cannot block the
        // child while the test waits.
        String line = program.StandardOutput.ReadToEnd().Trim();
        program.WaitForExit();
        // The exit code indexes FlashReturnString, so each expected line also checks the exit
        // code.
        Assert.Equal(line, CU_Power_NFCB.Program.FlashReturnString[program.ExitCode]);
        return (line, tag == null ? null : File.ReadAllBytes(tagFile));
    }

    [Fact]
    public void StartsOnASettingsFileAndAnswersSuccess()
    {
        Assert.Equal("Success", Run("<NFCB/>", Tag(), "settings.xml", "1").line);
    }

    [Theory]
    [InlineData("Incorrect_parameter", "<NFCB/>")]
    [InlineData("Incorrect_parameter", "<NFCB/>", "settings.xml", "1", "2")]
    [InlineData("Incorrect_parameter", "<NFCB/>", "settings.xml", "one")]
    [InlineData("XML_File_Not_Exsit", "<NFCB/>", "missing.xml")]
    [InlineData("Parse_XML_Failed", "<NFCB>", "settings.xml")]
    [InlineData("Parse_XML_Failed", "<NFCB><AOC_2/></NFCB>", "settings.xml")]
    [InlineData("Parse_XML_Failed", "<NFCB><CLONFCB/></NFCB>", "settings.xml")]
    [InlineData("FEIG_Number_Incorrect", "<NFCB/>", "settings.xml", "0")]
    [InlineData("FEIG_Number_Incorrect", "<NFCB/>", "settings.xml", "2")]
    public void RefusesWhatItCannotStartOn(String expected, String xml, params String[] args)
    {
        Assert.Equal(expected, Run(xml, Tag(), args).line);
    }

    [Fact]
    public void FindsNoTransponderWithoutATagFile()
    {
        Assert.Equal("Tag_Not_Found", Run("<NFCB/>", null, "settings.xml").line);
    }

    [Theory]
    [InlineData("Driver_Type_Notmatch", (Byte)'X', 1, "<NFCB/>")]
    [InlineData("Driver_Sub_Type_incorrect", (Byte)'N', 0, "<NFCB/>")]
    [InlineData("Driver_Sub_Type_incorrect", (Byte)'N', 3, "<NFCB/>")]
    [InlineData("Driver_Sub_Type_incorrect", (Byte)'N', 1, "<NFCB><LampOnTime_2/></NFCB>")]
    public void RefusesADriverThatIsNoNFCB(String expected, Byte type, Byte subType, String xml)
    {
        Assert.Equal(expected, Run(xml, Tag(type, subType), "settings.xml").line);
    }

    [Fact]
    public void FlashesEverySectionOfTheExampleSettings()
    {
        (String line, Byte[] tag) = Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "NFCB.xml")), Tag(subType: 2), "settings.xml");
        Assert.Equal("Success", line);
        // Blocks are 4 bytes, so block 0x10 starts at byte 0x40. The slice takes bytes 64 to 67.
        Assert.Equal(new Byte[] { 0xFF, 0xFF, 0x02, 0xBC }, tag[(0x10 * 4)..][..4]);
        Assert.Equal(new Byte[] { 0xFF, 0x00, 0x04, 0xB0 }, tag[(0x30 * 4)..][..4]);
        Assert.Equal(new Byte[] { 0x00, 0x1E, 0x55, 0x00 }, tag[(0x5C * 4)..][..4]);
        // The colour string begins 33 bytes into block 0x70, at byte 481. Six bytes are compared
        // so that the terminating zero is checked too.
        Assert.Equal("white\0", System.Text.Encoding.ASCII.GetString(tag, 0x70 * 4 + 33, 6));
    }

    [Theory]
    [InlineData("Parse_AOC_Failed", "<AOC><AOC_Value_int>seven</AOC_Value_int></AOC>")]
    [InlineData("Parse_CLO_Failed", "<CLO_2><CLO_Time17_int_2>1</CLO_Time17_int_2></CLO_2>")]
    [InlineData("Parse_DALIMB1_Failed", "<DALIMB1><CRI_int>-1</CRI_int></DALIMB1>")]
    [InlineData("Success", "<AOC><AOC_Value_int>1000</AOC_Value_int></AOC>")]
    [InlineData("AOC_Out_Of_Range", "<AOC><AOC_Value_int>1001</AOC_Value_int></AOC>")]
    [InlineData("ZTV_Out_Of_Range", "<ZTV><ZTV_Value_int>256</ZTV_Value_int></ZTV>")]
    [InlineData("CLO_Time1_Not_Zero", "<CLO><CLO_Time1_int>5</CLO_Time1_int></CLO>")]
    [InlineData("CLO_Time_Not_Increase", "<CLO_2><CLO_Time2_int_2>20</CLO_Time2_int_2><CLO_Time3_int_2>20</CLO_Time3_int_2></CLO_2>")]
    [InlineData("Success", "<CLO><CLO_Time2_int>20</CLO_Time2_int><CLO_Time4_int>5</CLO_Time4_int></CLO>")]
    [InlineData("DALI_ShortAddress_Out_Of_Range", "<DALIAddressing><ShortAddress_Channel2_int>64</ShortAddress_Channel2_int></DALIAddressing>")]
    [InlineData("DALI_GroupAddress_Out_Of_Rang", "<DALIAddressing><GroupAddress_Channel4_int>16</GroupAddress_Channel4_int></DALIAddressing>")]
    [InlineData("DALIMB1_Out_Of_Range", "<DALIMB1><LuminaireColor_string>twenty-five characters...</LuminaireColor_string></DALIMB1>")]
    public void ReadsAndChecksEachSection(String expected, String section)
    {
        Assert.Equal(expected, Run("<NFCB>" + section + "</NFCB>", Tag(subType: 2), "settings.xml").line);
    }

    [Fact]
    public void AnswersNotSuccessWhenABlockIsPastTheTransponderMemory()
    {
        Assert.Equal("Not_Success", Run("<NFCB><DALIMB1/></NFCB>", Tag(size: 0x70 * 4), "settings.xml").line);
    }
}
