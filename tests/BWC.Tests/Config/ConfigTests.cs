/*
 * Tests the configuration helpers: the encoded JSON template file, the model-type lookup file, the
 * read-me XML, app settings on a mapped config file, and the country file. NewDir gives each file
 * test its own temp folder. Two tests write into the test binaries' base folder, where
 * ModelTypeConfigManager and CountryLogo look for their files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALREVAN.Config;
using JALREVAN.Config.CountryConfig;
using JALREVAN.Config.SerializerOperation;
using JALREVAN.Config.TemplateConfig;
using Xunit;

namespace BWC.Tests.Config
{
    public class ConfigTests
    {
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bwc-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void EncodedJsonFileReadsBack()
        {
            // The sub folder does not exist yet, so the save has to create it.
            string file = Path.Combine(NewDir(), "sub", "template.cfg");
            var config = new PublicTemplateConfig { ModelNum = "M1", ConfigVersion = "1.0", Params = new List<PublicParamItem>() };
            PublicTemplateConfigManager.SaveTempalteConfig(config, file);

            // The model number cannot be found in the file's text, so the JSON is stored encoded,
            // and LoadBinaryDocumentToObject decodes it.
            Assert.DoesNotContain("M1", File.ReadAllText(file));
            PublicTemplateConfig read = new JsonOperation<PublicTemplateConfig>().LoadBinaryDocumentToObject(file);
            Assert.Equal("M1", read.ModelNum);
            Assert.Equal("1.0", read.ConfigVersion);
        }

        [Fact]
        public void ModelTypeComesFromConfigFileFirstEntryWins()
        {
            // ModelTypeConfigManager reads ModelTypeConfig.txt from UIConfigs under the base
            // directory.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIConfigs");
            Directory.CreateDirectory(dir);
            // Each line is a model;type pair. The comment line and the blank line are skipped, a
            // repeated model keeps its first type, and spaces around each part are trimmed.
            File.WriteAllLines(Path.Combine(dir, "ModelTypeConfig.txt"), new[]
            {
                "// comment;ignored",
                "",
                "DSJ-A1;TypeA",
                "DSJ-A1;TypeB",
                "DSJ-B2 ; TypeC",
            });

            Assert.Equal("TypeA", ModelTypeConfigManager.Instance.GetModelTypeByModelNumber("DSJ-A1"));
            // The lookup key is trimmed too, so a model number with a leading space still matches.
            Assert.Equal("TypeC", ModelTypeConfigManager.Instance.GetModelTypeByModelNumber(" DSJ-B2"));
            // A comment line adds no entry, and an unknown key returns an empty string.
            Assert.Equal(string.Empty, ModelTypeConfigManager.Instance.GetModelTypeByModelNumber("// comment"));
        }

        [Fact]
        public void ReadMeConfigRoundTrip()
        {
            string file = Path.Combine(NewDir(), "readme.xml");
            var readme = new PublicTemplateReadMeConfig
            {
                ModelNumber = "M1", ConfigVersion = "2", TemplateId = "T9", TerminalNum = 3,
                DeviceType = "BWC", BlockIds = new List<string> { "1", "2" },
            };
            PublicTemplateConfigManager.SaveReadMeConfig(readme, file);

            PublicTemplateReadMeConfig read = PublicTemplateConfigManager.GetReadMeConfig(file);
            Assert.Equal("T9", read.TemplateId);
            Assert.Equal(3, read.TerminalNum);
            Assert.Equal(new[] { "1", "2" }, read.BlockIds);
            // An empty path throws ArgumentNullException instead of returning a config.
            Assert.Throws<ArgumentNullException>(() => PublicTemplateConfigManager.GetReadMeConfig(""));
        }

        [Fact]
        public void AppSettingSetThenGetOnMappedFile()
        {
            string file = Path.Combine(NewDir(), "app.config");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"Lang\" value=\"en-US\" /></appSettings></configuration>");
            AppConfigManager.SetConfig(file);

            AppConfigManager.SetValue("Lang", "zh-CN");
            Assert.Equal("zh-CN", AppConfigManager.GetValue("Lang"));
            // A missing key returns an empty string, not null.
            Assert.Equal(string.Empty, AppConfigManager.GetValue("Missing"));

            // SetValue saved to the mapped file, so mapping the same file again still reads the
            // new value.
            AppConfigManager.SetConfig(file);
            Assert.Equal("zh-CN", AppConfigManager.GetValue("Lang"));
        }

        [Fact]
        public void CountryLogoReadFromCountryXml()
        {
            // country.xml sits in the base directory, and the text of its ischina element is
            // returned as it stands.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "country.xml"), "<country><ischina>1</ischina></country>");
            Assert.Equal("1", CountryLogo.GetCountryLogo());
        }
    }
}
