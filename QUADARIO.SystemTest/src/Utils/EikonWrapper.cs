/*
 * Implements IEikon by passing each call unchanged to the static Kobra configuration read and
 * write methods.
 */
namespace QUADARIO.SystemTest.Utils
{
    public class EikonWrapper : IEikon
    {
        public string GetKobraConfigPropertyValue(string name)
        {
            return Kobra.GetKobraConfigPropertyValue(name);
        }

        public void SetSettingValue(string source, string name, string value)
        {
             Kobra.SetKobraConfigPropertyValue(source, name, value);
        }
    }
}
