#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.customization_2024_2.setup.webservices.netsuite.com")]
    public enum CustomizationFieldType {
        
        _checkBox,
        
        _currency,
        
        _date,
        
        _datetime,
        
        _decimalNumber,
        
        _document,
        
        _eMailAddress,
        
        _freeFormText,
        
        _help,
        
        _hyperlink,
        
        _image,
        
        _inlineHTML,
        
        _integerNumber,
        
        _listRecord,
        
        _longText,
        
        _multipleSelect,
        
        _password,
        
        _percent,
        
        _phoneNumber,
        
        _richText,
        
        _textArea,
        
        _timeOfDay,
    }
}
#pragma warning restore 1591
