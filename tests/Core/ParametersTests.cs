/*
 * Checks how Parameters.Build merges an @-file, command-line values and defaults, how a bare
 * argument is reported, and how [name] and %...% tokens expand. The constructor reruns the
 * program's registrations before each test, since xUnit makes a new instance for every test.
 */
using System.IO;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.Core
{
    // Parameters built from a command line as EikonDMStarter does, after the program's own
    // registrations (NewEikonDmCode.Initialize).
    public class ParametersTests
    {
        public ParametersTests()
        {
            QUADARIO.EikonDM.NewEikonDmCode.Initialize();
        }

        [Fact]
        public void AtFileAndArguments_SetValuesOverDefaultsAndExpand()
        {
            string file = Path.Combine(Path.GetTempPath(), "core-" + Path.GetRandomFileName() + ".ini");
            File.WriteAllLines(file, new[] { "_execute=SAVECONFIG", "_silentMode=1" });
            try
            {
                // The @ prefix reads the file's lines as arguments; the [_execute] in _region
                // names another parameter and expands only through ExpandValue, giving
                // SAVECONFIG-X.
                Assert.True(Parameters.Instance.Build(new[] { "@" + file, "_region=[_execute]-X" }));
                Assert.Equal("SAVECONFIG", Parameters.Instance.GetValue("_execute"));
                // IsFrom reports the file's name for values read from it, and FROMDEFAULT for
                // _sso, which neither the file nor the arguments set.
                Assert.Equal(Path.GetFileName(file), Parameters.Instance.IsFrom("_silentMode"));
                Assert.Equal("1", Parameters.Instance.GetValue("_sso"));
                Assert.Equal(Variable.FROMDEFAULT, Parameters.Instance.IsFrom("_sso"));
                Assert.Equal("SAVECONFIG-X", Parameters.Instance.ExpandValue(Parameters.Instance.GetValue("_region")));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ArgumentWithoutEqualSign_IsReported()
        {
            // Build with no arguments resets Parameters before LoadCommandLine is called on its
            // own.
            Parameters.Instance.Build(new string[0]);
            string[] args = { "_silentMode" };
            string error = string.Empty;
            // error is passed by ref and receives a message naming the argument that lacks an
            // equal sign.
            Assert.False(Parameters.Instance.LoadCommandLine(ref args, ref error));
            Assert.Contains("_silentMode", error);
        }

        [Fact]
        public void Expand_KeepsTheTextAfterAnUnknownPercentToken()
        {
            Parameters.Instance.Build(new[] { "_execute=SAVECONFIG" });
            // An unknown %...% token is left as written, and the text after it is kept.
            Assert.Equal(@"%EDM_NOT_SET%\Logs", Parameters.Instance.ExpandValue(@"%EDM_NOT_SET%\Logs"));
        }
    }
}
