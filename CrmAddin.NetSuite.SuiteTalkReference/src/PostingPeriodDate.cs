namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.common_2020_1.platform.webservices.netsuite.com")]
    public enum PostingPeriodDate {
        
        /// <remarks/>
        _firstFiscalQuarterOfLastFy,
        
        /// <remarks/>
        _firstFiscalQuarterOfThisFy,
        
        /// <remarks/>
        _fiscalQuarterBeforeLast,
        
        /// <remarks/>
        _fiscalYearBeforeLast,
        
        /// <remarks/>
        _fourthFiscalQuarterOfLastFy,
        
        /// <remarks/>
        _fourthFiscalQuarterOfThisFy,
        
        /// <remarks/>
        _lastFiscalQuarter,
        
        /// <remarks/>
        _lastFiscalQuarterOneFiscalYearAgo,
        
        /// <remarks/>
        _lastFiscalQuarterToPeriod,
        
        /// <remarks/>
        _lastFiscalYear,
        
        /// <remarks/>
        _lastFiscalYearToPeriod,
        
        /// <remarks/>
        _lastPeriod,
        
        /// <remarks/>
        _lastPeriodOneFiscalQuarterAgo,
        
        /// <remarks/>
        _lastPeriodOneFiscalYearAgo,
        
        /// <remarks/>
        _lastRolling18periods,
        
        /// <remarks/>
        _lastRolling6fiscalQuarters,
        
        /// <remarks/>
        _periodBeforeLast,
        
        /// <remarks/>
        _sameFiscalQuarterOfLastFy,
        
        /// <remarks/>
        _sameFiscalQuarterOfLastFyToPeriod,
        
        /// <remarks/>
        _samePeriodOfLastFiscalQuarter,
        
        /// <remarks/>
        _samePeriodOfLastFy,
        
        /// <remarks/>
        _secondFiscalQuarterOfLastFy,
        
        /// <remarks/>
        _secondFiscalQuarterOfThisFy,
        
        /// <remarks/>
        _thirdFiscalQuarterOfLastFy,
        
        /// <remarks/>
        _thirdFiscalQuarterOfThisFy,
        
        /// <remarks/>
        _thisFiscalQuarter,
        
        /// <remarks/>
        _thisFiscalQuarterToPeriod,
        
        /// <remarks/>
        _thisFiscalYear,
        
        /// <remarks/>
        _thisFiscalYearToPeriod,
        
        /// <remarks/>
        _thisPeriod,
    }
}
