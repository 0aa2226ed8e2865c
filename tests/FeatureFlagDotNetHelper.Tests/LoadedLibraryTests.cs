/*
 * FlagFolder builds one install folder with a fixed FeatureFlags.txt and calls Init on the shared
 * helper once. xUnit creates that fixture a single time for LoadedLibraryTests and passes it to
 * every test instance. The tests query the same helper and compare its answers with the file's
 * lines, which differ from the fallbacks on purpose.
 */
using Xunit;
using Helper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper;

namespace FeatureFlagDotNetHelper.Tests
{
    // An install folder with the stand-in FeatureFlagHelper.dll and its FeatureFlags.txt, loaded once by Init(folder).
    public class FlagFolder
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the dll and file are in place
        /// when Init(Path) runs. "Retries=42" comes back as 42, and "isIcaFileInMemoryEnabled=1"
        /// turns that switch on.
        /// </summary>
        public readonly string Path = ExampleProcessTests.LayOutLibrary(ExampleProcessTests.NewFolder(),
            "NewUI=true", "LegacyUI=false", "StoreUrl=https://store.example/Apps", "Retries=42",
            "isAuthmanLiteEnabled=false", "isIcaFileInMemoryEnabled=1", "GetUpdaterChannelingConfig=2");
        /// <summary>
        /// Kept so that InitLoadsTheLibraryFromTheGivenFolder can assert it.
        /// </summary>
        public readonly bool Loaded;

        public FlagFolder()
        {
            Loaded = Helper.GetFeatureFlagHelper().Init(Path);
        }
    }

    public class LoadedLibraryTests : IClassFixture<FlagFolder>
    {
        readonly FlagFolder _folder;
        /// <summary>
        /// Same object the fixture initialized, since GetFeatureFlagHelper hands out the one shared
        /// helper.
        /// </summary>
        readonly Helper _helper = Helper.GetFeatureFlagHelper();

        public LoadedLibraryTests(FlagFolder folder)
        {
            _folder = folder;
        }

        [Fact]
        public void InitLoadsTheLibraryFromTheGivenFolder()
        {
            Assert.True(_folder.Loaded);
        }

        [Fact]
        public void IsFeatureEnabledAnswersOnOffAndNotFound()
        {
            var status = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            Assert.True(_helper.isFeatureEnabled("NewUI", ref status));
            Assert.Equal(Helper.FEATURE_FLAG_STATUS.FLAG_FOUND, status);

            // Reset before the call, so a FLAG_FOUND afterwards can only have been written by the
            // query itself.
            status = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            Assert.False(_helper.isFeatureEnabled("LegacyUI", ref status));
            Assert.Equal(Helper.FEATURE_FLAG_STATUS.FLAG_FOUND, status);

            // Status still holds FLAG_FOUND here, so this assertion shows that the call itself
            // writes FLAG_NOTFOUND for an absent key.
            Assert.False(_helper.isFeatureEnabled("Absent", ref status));
            Assert.Equal(Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND, status);
        }

        [Fact]
        public void GetFeatureFlagStringValueReadsTheText()
        {
            var status = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            Assert.Equal("https://store.example/Apps", _helper.getFeatureFlagStringValue("StoreUrl", ref status));
            Assert.Equal(Helper.FEATURE_FLAG_STATUS.FLAG_FOUND, status);
        }

        [Fact]
        public void GetFeatureFlagDwordValueReadsTheNumber()
        {
            var status = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            Assert.Equal(42, _helper.getFeatureFlagDwordValue("Retries", ref status));
            Assert.Equal(Helper.FEATURE_FLAG_STATUS.FLAG_FOUND, status);
        }

        [Fact]
        public void NamedSwitchesAnswerFromTheLibraryNotTheirFallbacks()
        {
            // Without a library this switch answers True; the file's "isAuthmanLiteEnabled=false"
            // makes it False.
            Assert.False(_helper.isAuthmanLiteEnabled());
            // The file has no line for this switch, yet it answers False instead of its True
            // fallback.
            Assert.False(_helper.isLongLivedTokenEnabled());
            Assert.True(_helper.isIcaFileInMemoryEnabled());
            // Falls back to 0 without a library; "GetUpdaterChannelingConfig=2" makes it 2.
            Assert.Equal(2, _helper.GetUpdaterChannelingConfig());
        }
    }
}
