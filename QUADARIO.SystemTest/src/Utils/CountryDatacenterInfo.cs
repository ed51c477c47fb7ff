namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// One country of Config\CountryDataCenter.xml. A struct: the reader fills one instance and
    /// adds a copy per country.
    /// </summary>
    public struct CountryDatacenterInfo
    {
        public string country;
        public string datacenter;
        public string displayedDatacenter;
        public int geoid;
        public bool isMain;
    }
}
