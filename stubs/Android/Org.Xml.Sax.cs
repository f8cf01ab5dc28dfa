// Stand-in for Mono.Android's Org.Xml.Sax.IXMLReader: the type of the reader Html hands a tag handler.
namespace Org.Xml.Sax
{
    public interface IXMLReader
    {
    }
}
