namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2020_1.lists.webservices.netsuite.com")]
    public enum ScheduleBCode {
        
        /// <remarks/>
        _1000,
        
        /// <remarks/>
        _1000cubicMeters,
        
        /// <remarks/>
        _barrels,
        
        /// <remarks/>
        _carat,
        
        /// <remarks/>
        _cleanYieldKilogram,
        
        /// <remarks/>
        _contentKilogram,
        
        /// <remarks/>
        _contentTon,
        
        /// <remarks/>
        _cubicMeters,
        
        /// <remarks/>
        _curie,
        
        /// <remarks/>
        _dozen,
        
        /// <remarks/>
        _dozenPairs,
        
        /// <remarks/>
        _dozenPieces,
        
        /// <remarks/>
        _fiberMeter,
        
        /// <remarks/>
        _gram,
        
        /// <remarks/>
        _gross,
        
        /// <remarks/>
        _grossContainers,
        
        /// <remarks/>
        _hundred,
        
        /// <remarks/>
        _kilogram,
        
        /// <remarks/>
        _kilogramTotalSugars,
        
        /// <remarks/>
        _liter,
        
        /// <remarks/>
        _meter,
        
        /// <remarks/>
        _millicurie,
        
        /// <remarks/>
        _noQuantityReq,
        
        /// <remarks/>
        _number,
        
        /// <remarks/>
        _pack,
        
        /// <remarks/>
        _pairs,
        
        /// <remarks/>
        _pieces,
        
        /// <remarks/>
        _proofLiter,
        
        /// <remarks/>
        _runningBales,
        
        /// <remarks/>
        _square,
        
        /// <remarks/>
        _squareCentimeters,
        
        /// <remarks/>
        _squareMeters,
        
        /// <remarks/>
        _ton,
    }
}
