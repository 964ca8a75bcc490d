namespace ZALVITIX.Core.Json.Converters
{
    /// <summary>
    /// An XML node, the base of IXmlDeclaration and IXmlElement.
    /// </summary>
    internal interface IXmlNode
    {
    }
}
