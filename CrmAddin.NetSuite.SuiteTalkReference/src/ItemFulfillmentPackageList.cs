namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageList {
        
        private ItemFulfillmentPackage[] packageField;
        
        private bool replaceAllField;
        
        public ItemFulfillmentPackageList() {
            this.replaceAllField = true;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("package")]
        public ItemFulfillmentPackage[] package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll {
            get {
                return this.replaceAllField;
            }
            set {
                this.replaceAllField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageUpsList {
        
        private ItemFulfillmentPackageUps[] packageUpsField;
        
        private bool replaceAllField;
        
        public ItemFulfillmentPackageUpsList() {
            this.replaceAllField = true;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("packageUps")]
        public ItemFulfillmentPackageUps[] packageUps {
            get {
                return this.packageUpsField;
            }
            set {
                this.packageUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll {
            get {
                return this.replaceAllField;
            }
            set {
                this.replaceAllField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageUps {
        
        private double packageWeightUpsField;
        
        private bool packageWeightUpsFieldSpecified;
        
        private string packageDescrUpsField;
        
        private string packageTrackingNumberUpsField;
        
        private ItemFulfillmentPackageUpsPackagingUps packagingUpsField;
        
        private bool packagingUpsFieldSpecified;
        
        private bool useInsuredValueUpsField;
        
        private bool useInsuredValueUpsFieldSpecified;
        
        private double insuredValueUpsField;
        
        private bool insuredValueUpsFieldSpecified;

        private string reference1UpsField;

        private string reference2UpsField;
        
        private long packageLengthUpsField;
        
        private bool packageLengthUpsFieldSpecified;
        
        private long packageWidthUpsField;
        
        private bool packageWidthUpsFieldSpecified;
        
        private long packageHeightUpsField;
        
        private bool packageHeightUpsFieldSpecified;
        
        private bool additionalHandlingUpsField;
        
        private bool additionalHandlingUpsFieldSpecified;
        
        private bool useCodUpsField;
        
        private bool useCodUpsFieldSpecified;
        
        private double codAmountUpsField;
        
        private bool codAmountUpsFieldSpecified;
        
        private ItemFulfillmentPackageUpsCodMethodUps codMethodUpsField;
        
        private bool codMethodUpsFieldSpecified;
        
        private ItemFulfillmentPackageUpsDeliveryConfUps deliveryConfUpsField;
        
        private bool deliveryConfUpsFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double packageWeightUps {
            get {
                return this.packageWeightUpsField;
            }
            set {
                this.packageWeightUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageWeightUpsSpecified {
            get {
                return this.packageWeightUpsFieldSpecified;
            }
            set {
                this.packageWeightUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string packageDescrUps {
            get {
                return this.packageDescrUpsField;
            }
            set {
                this.packageDescrUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string packageTrackingNumberUps {
            get {
                return this.packageTrackingNumberUpsField;
            }
            set {
                this.packageTrackingNumberUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageUpsPackagingUps packagingUps {
            get {
                return this.packagingUpsField;
            }
            set {
                this.packagingUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packagingUpsSpecified {
            get {
                return this.packagingUpsFieldSpecified;
            }
            set {
                this.packagingUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool useInsuredValueUps {
            get {
                return this.useInsuredValueUpsField;
            }
            set {
                this.useInsuredValueUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useInsuredValueUpsSpecified {
            get {
                return this.useInsuredValueUpsFieldSpecified;
            }
            set {
                this.useInsuredValueUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double insuredValueUps {
            get {
                return this.insuredValueUpsField;
            }
            set {
                this.insuredValueUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool insuredValueUpsSpecified {
            get {
                return this.insuredValueUpsFieldSpecified;
            }
            set {
                this.insuredValueUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string reference1Ups {
            get {
                return this.reference1UpsField;
            }
            set {
                this.reference1UpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string reference2Ups {
            get {
                return this.reference2UpsField;
            }
            set {
                this.reference2UpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageLengthUps {
            get {
                return this.packageLengthUpsField;
            }
            set {
                this.packageLengthUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageLengthUpsSpecified {
            get {
                return this.packageLengthUpsFieldSpecified;
            }
            set {
                this.packageLengthUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageWidthUps {
            get {
                return this.packageWidthUpsField;
            }
            set {
                this.packageWidthUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageWidthUpsSpecified {
            get {
                return this.packageWidthUpsFieldSpecified;
            }
            set {
                this.packageWidthUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageHeightUps {
            get {
                return this.packageHeightUpsField;
            }
            set {
                this.packageHeightUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageHeightUpsSpecified {
            get {
                return this.packageHeightUpsFieldSpecified;
            }
            set {
                this.packageHeightUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool additionalHandlingUps {
            get {
                return this.additionalHandlingUpsField;
            }
            set {
                this.additionalHandlingUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool additionalHandlingUpsSpecified {
            get {
                return this.additionalHandlingUpsFieldSpecified;
            }
            set {
                this.additionalHandlingUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool useCodUps {
            get {
                return this.useCodUpsField;
            }
            set {
                this.useCodUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useCodUpsSpecified {
            get {
                return this.useCodUpsFieldSpecified;
            }
            set {
                this.useCodUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double codAmountUps {
            get {
                return this.codAmountUpsField;
            }
            set {
                this.codAmountUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool codAmountUpsSpecified {
            get {
                return this.codAmountUpsFieldSpecified;
            }
            set {
                this.codAmountUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageUpsCodMethodUps codMethodUps {
            get {
                return this.codMethodUpsField;
            }
            set {
                this.codMethodUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool codMethodUpsSpecified {
            get {
                return this.codMethodUpsFieldSpecified;
            }
            set {
                this.codMethodUpsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageUpsDeliveryConfUps deliveryConfUps {
            get {
                return this.deliveryConfUpsField;
            }
            set {
                this.deliveryConfUpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deliveryConfUpsSpecified {
            get {
                return this.deliveryConfUpsFieldSpecified;
            }
            set {
                this.deliveryConfUpsFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageUspsList {
        
        private ItemFulfillmentPackageUsps[] packageUspsField;
        
        private bool replaceAllField;
        
        public ItemFulfillmentPackageUspsList() {
            this.replaceAllField = true;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("packageUsps")]
        public ItemFulfillmentPackageUsps[] packageUsps {
            get {
                return this.packageUspsField;
            }
            set {
                this.packageUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll {
            get {
                return this.replaceAllField;
            }
            set {
                this.replaceAllField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageUsps {
        
        private double packageWeightUspsField;
        
        private bool packageWeightUspsFieldSpecified;
        
        private string packageDescrUspsField;
        
        private string packageTrackingNumberUspsField;
        
        private ItemFulfillmentPackageUspsPackagingUsps packagingUspsField;
        
        private bool packagingUspsFieldSpecified;
        
        private bool useInsuredValueUspsField;
        
        private bool useInsuredValueUspsFieldSpecified;
        
        private double insuredValueUspsField;
        
        private bool insuredValueUspsFieldSpecified;

        private string reference1UspsField;

        private string reference2UspsField;
        
        private long packageLengthUspsField;
        
        private bool packageLengthUspsFieldSpecified;
        
        private long packageWidthUspsField;
        
        private bool packageWidthUspsFieldSpecified;
        
        private long packageHeightUspsField;
        
        private bool packageHeightUspsFieldSpecified;
        
        private ItemFulfillmentPackageUspsDeliveryConfUsps deliveryConfUspsField;
        
        private bool deliveryConfUspsFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double packageWeightUsps {
            get {
                return this.packageWeightUspsField;
            }
            set {
                this.packageWeightUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageWeightUspsSpecified {
            get {
                return this.packageWeightUspsFieldSpecified;
            }
            set {
                this.packageWeightUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string packageDescrUsps {
            get {
                return this.packageDescrUspsField;
            }
            set {
                this.packageDescrUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string packageTrackingNumberUsps {
            get {
                return this.packageTrackingNumberUspsField;
            }
            set {
                this.packageTrackingNumberUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageUspsPackagingUsps packagingUsps {
            get {
                return this.packagingUspsField;
            }
            set {
                this.packagingUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packagingUspsSpecified {
            get {
                return this.packagingUspsFieldSpecified;
            }
            set {
                this.packagingUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool useInsuredValueUsps {
            get {
                return this.useInsuredValueUspsField;
            }
            set {
                this.useInsuredValueUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useInsuredValueUspsSpecified {
            get {
                return this.useInsuredValueUspsFieldSpecified;
            }
            set {
                this.useInsuredValueUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double insuredValueUsps {
            get {
                return this.insuredValueUspsField;
            }
            set {
                this.insuredValueUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool insuredValueUspsSpecified {
            get {
                return this.insuredValueUspsFieldSpecified;
            }
            set {
                this.insuredValueUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string reference1Usps {
            get {
                return this.reference1UspsField;
            }
            set {
                this.reference1UspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string reference2Usps {
            get {
                return this.reference2UspsField;
            }
            set {
                this.reference2UspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageLengthUsps {
            get {
                return this.packageLengthUspsField;
            }
            set {
                this.packageLengthUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageLengthUspsSpecified {
            get {
                return this.packageLengthUspsFieldSpecified;
            }
            set {
                this.packageLengthUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageWidthUsps {
            get {
                return this.packageWidthUspsField;
            }
            set {
                this.packageWidthUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageWidthUspsSpecified {
            get {
                return this.packageWidthUspsFieldSpecified;
            }
            set {
                this.packageWidthUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageHeightUsps {
            get {
                return this.packageHeightUspsField;
            }
            set {
                this.packageHeightUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageHeightUspsSpecified {
            get {
                return this.packageHeightUspsFieldSpecified;
            }
            set {
                this.packageHeightUspsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageUspsDeliveryConfUsps deliveryConfUsps {
            get {
                return this.deliveryConfUspsField;
            }
            set {
                this.deliveryConfUspsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deliveryConfUspsSpecified {
            get {
                return this.deliveryConfUspsFieldSpecified;
            }
            set {
                this.deliveryConfUspsFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageFedExList {
        
        private ItemFulfillmentPackageFedEx[] packageFedExField;
        
        private bool replaceAllField;
        
        public ItemFulfillmentPackageFedExList() {
            this.replaceAllField = true;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("packageFedEx")]
        public ItemFulfillmentPackageFedEx[] packageFedEx {
            get {
                return this.packageFedExField;
            }
            set {
                this.packageFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll {
            get {
                return this.replaceAllField;
            }
            set {
                this.replaceAllField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")]
    public class ItemFulfillmentPackageFedEx {
        
        private double packageWeightFedExField;
        
        private bool packageWeightFedExFieldSpecified;
        
        private double dryIceWeightFedExField;
        
        private bool dryIceWeightFedExFieldSpecified;
        
        private string packageTrackingNumberFedExField;
        
        private ItemFulfillmentPackageFedExPackagingFedEx packagingFedExField;
        
        private bool packagingFedExFieldSpecified;
        
        private ItemFulfillmentPackageFedExAdmPackageTypeFedEx admPackageTypeFedExField;
        
        private bool admPackageTypeFedExFieldSpecified;
        
        private bool isNonStandardContainerFedExField;
        
        private bool isNonStandardContainerFedExFieldSpecified;
        
        private bool isAlcoholFedExField;
        
        private bool isAlcoholFedExFieldSpecified;
        
        private AlcoholRecipientType alcoholRecipientTypeFedExField;
        
        private bool alcoholRecipientTypeFedExFieldSpecified;
        
        private bool isNonHazLithiumFedExField;
        
        private bool isNonHazLithiumFedExFieldSpecified;
        
        private double insuredValueFedExField;
        
        private bool insuredValueFedExFieldSpecified;
        
        private bool useInsuredValueFedExField;
        
        private bool useInsuredValueFedExFieldSpecified;

        private string reference1FedExField;

        private ItemFulfillmentPackageFedExPriorityAlertTypeFedEx priorityAlertTypeFedExField;
        
        private bool priorityAlertTypeFedExFieldSpecified;

        private string priorityAlertContentFedExField;
        
        private long packageLengthFedExField;
        
        private bool packageLengthFedExFieldSpecified;
        
        private long packageWidthFedExField;
        
        private bool packageWidthFedExFieldSpecified;
        
        private long packageHeightFedExField;
        
        private bool packageHeightFedExFieldSpecified;
        
        private bool useCodFedExField;
        
        private bool useCodFedExFieldSpecified;
        
        private double codAmountFedExField;
        
        private bool codAmountFedExFieldSpecified;
        
        private ItemFulfillmentPackageFedExCodMethodFedEx codMethodFedExField;
        
        private bool codMethodFedExFieldSpecified;
        
        private ItemFulfillmentPackageFedExCodFreightTypeFedEx codFreightTypeFedExField;
        
        private bool codFreightTypeFedExFieldSpecified;
        
        private ItemFulfillmentPackageFedExDeliveryConfFedEx deliveryConfFedExField;
        
        private bool deliveryConfFedExFieldSpecified;
        
        private ItemFulfillmentPackageFedExSignatureOptionsFedEx signatureOptionsFedExField;
        
        private bool signatureOptionsFedExFieldSpecified;

        private string signatureReleaseFedExField;
        
        private string authorizationNumberFedExField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double packageWeightFedEx {
            get {
                return this.packageWeightFedExField;
            }
            set {
                this.packageWeightFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageWeightFedExSpecified {
            get {
                return this.packageWeightFedExFieldSpecified;
            }
            set {
                this.packageWeightFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double dryIceWeightFedEx {
            get {
                return this.dryIceWeightFedExField;
            }
            set {
                this.dryIceWeightFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dryIceWeightFedExSpecified {
            get {
                return this.dryIceWeightFedExFieldSpecified;
            }
            set {
                this.dryIceWeightFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string packageTrackingNumberFedEx {
            get {
                return this.packageTrackingNumberFedExField;
            }
            set {
                this.packageTrackingNumberFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExPackagingFedEx packagingFedEx {
            get {
                return this.packagingFedExField;
            }
            set {
                this.packagingFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packagingFedExSpecified {
            get {
                return this.packagingFedExFieldSpecified;
            }
            set {
                this.packagingFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExAdmPackageTypeFedEx admPackageTypeFedEx {
            get {
                return this.admPackageTypeFedExField;
            }
            set {
                this.admPackageTypeFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool admPackageTypeFedExSpecified {
            get {
                return this.admPackageTypeFedExFieldSpecified;
            }
            set {
                this.admPackageTypeFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool isNonStandardContainerFedEx {
            get {
                return this.isNonStandardContainerFedExField;
            }
            set {
                this.isNonStandardContainerFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isNonStandardContainerFedExSpecified {
            get {
                return this.isNonStandardContainerFedExFieldSpecified;
            }
            set {
                this.isNonStandardContainerFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool isAlcoholFedEx {
            get {
                return this.isAlcoholFedExField;
            }
            set {
                this.isAlcoholFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isAlcoholFedExSpecified {
            get {
                return this.isAlcoholFedExFieldSpecified;
            }
            set {
                this.isAlcoholFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public AlcoholRecipientType alcoholRecipientTypeFedEx {
            get {
                return this.alcoholRecipientTypeFedExField;
            }
            set {
                this.alcoholRecipientTypeFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool alcoholRecipientTypeFedExSpecified {
            get {
                return this.alcoholRecipientTypeFedExFieldSpecified;
            }
            set {
                this.alcoholRecipientTypeFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool isNonHazLithiumFedEx {
            get {
                return this.isNonHazLithiumFedExField;
            }
            set {
                this.isNonHazLithiumFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isNonHazLithiumFedExSpecified {
            get {
                return this.isNonHazLithiumFedExFieldSpecified;
            }
            set {
                this.isNonHazLithiumFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double insuredValueFedEx {
            get {
                return this.insuredValueFedExField;
            }
            set {
                this.insuredValueFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool insuredValueFedExSpecified {
            get {
                return this.insuredValueFedExFieldSpecified;
            }
            set {
                this.insuredValueFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool useInsuredValueFedEx {
            get {
                return this.useInsuredValueFedExField;
            }
            set {
                this.useInsuredValueFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useInsuredValueFedExSpecified {
            get {
                return this.useInsuredValueFedExFieldSpecified;
            }
            set {
                this.useInsuredValueFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string reference1FedEx {
            get {
                return this.reference1FedExField;
            }
            set {
                this.reference1FedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExPriorityAlertTypeFedEx priorityAlertTypeFedEx {
            get {
                return this.priorityAlertTypeFedExField;
            }
            set {
                this.priorityAlertTypeFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool priorityAlertTypeFedExSpecified {
            get {
                return this.priorityAlertTypeFedExFieldSpecified;
            }
            set {
                this.priorityAlertTypeFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string priorityAlertContentFedEx {
            get {
                return this.priorityAlertContentFedExField;
            }
            set {
                this.priorityAlertContentFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageLengthFedEx {
            get {
                return this.packageLengthFedExField;
            }
            set {
                this.packageLengthFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageLengthFedExSpecified {
            get {
                return this.packageLengthFedExFieldSpecified;
            }
            set {
                this.packageLengthFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageWidthFedEx {
            get {
                return this.packageWidthFedExField;
            }
            set {
                this.packageWidthFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageWidthFedExSpecified {
            get {
                return this.packageWidthFedExFieldSpecified;
            }
            set {
                this.packageWidthFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public long packageHeightFedEx {
            get {
                return this.packageHeightFedExField;
            }
            set {
                this.packageHeightFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageHeightFedExSpecified {
            get {
                return this.packageHeightFedExFieldSpecified;
            }
            set {
                this.packageHeightFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool useCodFedEx {
            get {
                return this.useCodFedExField;
            }
            set {
                this.useCodFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useCodFedExSpecified {
            get {
                return this.useCodFedExFieldSpecified;
            }
            set {
                this.useCodFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double codAmountFedEx {
            get {
                return this.codAmountFedExField;
            }
            set {
                this.codAmountFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool codAmountFedExSpecified {
            get {
                return this.codAmountFedExFieldSpecified;
            }
            set {
                this.codAmountFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExCodMethodFedEx codMethodFedEx {
            get {
                return this.codMethodFedExField;
            }
            set {
                this.codMethodFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool codMethodFedExSpecified {
            get {
                return this.codMethodFedExFieldSpecified;
            }
            set {
                this.codMethodFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExCodFreightTypeFedEx codFreightTypeFedEx {
            get {
                return this.codFreightTypeFedExField;
            }
            set {
                this.codFreightTypeFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool codFreightTypeFedExSpecified {
            get {
                return this.codFreightTypeFedExFieldSpecified;
            }
            set {
                this.codFreightTypeFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExDeliveryConfFedEx deliveryConfFedEx {
            get {
                return this.deliveryConfFedExField;
            }
            set {
                this.deliveryConfFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deliveryConfFedExSpecified {
            get {
                return this.deliveryConfFedExFieldSpecified;
            }
            set {
                this.deliveryConfFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemFulfillmentPackageFedExSignatureOptionsFedEx signatureOptionsFedEx {
            get {
                return this.signatureOptionsFedExField;
            }
            set {
                this.signatureOptionsFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool signatureOptionsFedExSpecified {
            get {
                return this.signatureOptionsFedExFieldSpecified;
            }
            set {
                this.signatureOptionsFedExFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string signatureReleaseFedEx {
            get {
                return this.signatureReleaseFedExField;
            }
            set {
                this.signatureReleaseFedExField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string authorizationNumberFedEx {
            get {
                return this.authorizationNumberFedExField;
            }
            set {
                this.authorizationNumberFedExField = value;
            }
        }
    }
}
