namespace Mibevex.Sun.TextBoxReader.Core
{
    /// <summary>
    /// The interface IDs of the published IAccessible2 API, and the class ID under which the
    /// IAccessible2 proxy DLL registers its proxy/stub factory.
    /// </summary>
    public static class IAccessible2_IIDs
    {
        /// <summary>
        /// CLSID of the proxy DLL's PSFactoryBuffer. The IAccessible2 proxy is built with the
        /// IAccessible2 interface ID as its class ID, so the two are the same.
        /// </summary>
        public static readonly Guid IID_IAccessible2ProxyFileId = new("E89F726E-C4F4-4c19-BB19-B647D7FA8478");

        public static readonly Guid IID_IAccessible2 = new("E89F726E-C4F4-4c19-BB19-B647D7FA8478");
        public static readonly Guid IID_IAccessibleRelation = new("7CDF86EE-C3DA-496a-BDA4-281B336E1FDC");
        public static readonly Guid IID_IAccessibleAction = new("B70D9F59-3B5A-4dba-AB9E-22012F607DF5");
        public static readonly Guid IID_IAccessibleComponent = new("1546D4B0-4C98-4bda-89AE-9A64748BDDE4");
        public static readonly Guid IID_IAccessibleValue = new("35855B5B-C566-4fd0-A7B1-E65465600394");
        public static readonly Guid IID_IAccessibleText = new("24FD2FFB-3AAD-4a08-8335-A3AD89C0FB4B");
        public static readonly Guid IID_IAccessibleEditableText = new("A59AA09A-7011-4b65-939D-32B1FB5547E3");
        public static readonly Guid IID_IAccessibleHyperlink = new("01C20F2B-3DD2-400f-949F-AD00BDAB1D41");
        public static readonly Guid IID_IAccessibleHypertext = new("6B4F8BBF-F1F2-418a-B35E-A195BC4103B9");
        public static readonly Guid IID_IAccessibleTable = new("35AD8070-C20C-4fb4-B094-F4F7275DD469");
        public static readonly Guid IID_IAccessibleTable2 = new("6167f295-06f0-4cdd-a1fa-02e25153d869");
        public static readonly Guid IID_IAccessibleTableCell = new("594116B1-C99F-4847-AD06-0A7A86ECE645");
        public static readonly Guid IID_IAccessibleImage = new("FE5ABB3D-615E-4f7b-909F-5F0EDA9E8DDE");
        public static readonly Guid IID_IAccessibleApplication = new("D49DED83-5B25-43F4-9B95-93B44595979E");
    }
}
