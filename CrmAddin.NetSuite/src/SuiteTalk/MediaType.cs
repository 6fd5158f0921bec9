#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.filecabinet_2024_2.documents.webservices.netsuite.com")]
    public enum MediaType {
        
        _APPCACHE,
        
        _AUTOCAD,
        
        _BMPIMAGE,
        
        _CERTIFICATE,
        
        _CFF,
        
        _CONFIG,
        
        _CSV,
        
        _EOT,
        
        _EXCEL,
        
        _FLASH,
        
        _FREEMARKER,
        
        _GIFIMAGE,
        
        _GZIP,
        
        _HTMLDOC,
        
        _ICON,
        
        _IMAGE,
        
        _JAVASCRIPT,
        
        _JPGIMAGE,
        
        _JSON,
        
        _LZH,
        
        _MESSAGERFC,
        
        _MISCBINARY,
        
        _MISCTEXT,
        
        _MP3,
        
        _MPEGMOVIE,
        
        _MSPROJECT,
        
        _OTF,
        
        _PDF,
        
        _PJPGIMAGE,
        
        _PLAINTEXT,
        
        _PNGIMAGE,
        
        _POSTSCRIPT,
        
        _POWERPOINT,
        
        _QUICKTIME,
        
        _RTF,
        
        _SCSS,
        
        _SMS,
        
        _STYLESHEET,
        
        _SVG,
        
        _TAR,
        
        _TARCOMP,
        
        _TIFFIMAGE,
        
        _TTF,
        
        _VISIO,
        
        _WEBAPPPAGE,
        
        _WEBAPPSCRIPT,
        
        _WOFF,
        
        _WOFF2,
        
        _WORD,
        
        _XMLDOC,
        
        _XSD,
        
        _ZIP,
    }
}
#pragma warning restore 1591
