using System.Diagnostics;
using Xunit;

public class ProgramTests
{
    // A stand-in transponder of 2048 bytes: block 0 holds the driver type and sub type, the rest 0xFF.
    static Byte[] Tag(Byte type = (Byte)'N', Byte subType = 1, int size = 2048)
    {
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
        ProcessStartInfo start = new("dotnet", [Path.Combine(AppContext.BaseDirectory, "CU_Power_NFCB.dll"), .. args])
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
            Environment = { ["FEIG_TAG"] = tagFile },
        };
        using Process program = Process.Start(start);
        String line = program.StandardOutput.ReadToEnd().Trim();
        program.WaitForExit();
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
    [InlineData("Driver_Type_Notmatch", (Byte)'X', 1)]
    [InlineData("Driver_Sub_Type_incorrect", (Byte)'N', 0)]
    [InlineData("Driver_Sub_Type_incorrect", (Byte)'N', 3)]
    public void RefusesADriverThatIsNoNFCB(String expected, Byte type, Byte subType)
    {
        Assert.Equal(expected, Run("<NFCB/>", Tag(type, subType), "settings.xml").line);
    }
}
