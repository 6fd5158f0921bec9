namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public enum RecordType {
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute()]
        account,

        /// <remarks/>
        accountingPeriod,

        /// <remarks/>
        advInterCompanyJournalEntry,

        /// <remarks/>
        assemblyBuild,

        /// <remarks/>
        assemblyUnbuild,

        /// <remarks/>
        assemblyItem,

        /// <remarks/>
        billingAccount,

        /// <remarks/>
        billingSchedule,

        /// <remarks/>
        bin,

        /// <remarks/>
        binTransfer,

        /// <remarks/>
        binWorksheet,

        /// <remarks/>
        bom,

        /// <remarks/>
        bomRevision,

        /// <remarks/>
        budget,

        /// <remarks/>
        budgetCategory,

        /// <remarks/>
        calendarEvent,

        /// <remarks/>
        campaign,

        /// <remarks/>
        campaignAudience,

        /// <remarks/>
        campaignCategory,

        /// <remarks/>
        campaignChannel,

        /// <remarks/>
        campaignFamily,

        /// <remarks/>
        campaignOffer,

        /// <remarks/>
        campaignResponse,

        /// <remarks/>
        campaignSearchEngine,

        /// <remarks/>
        campaignSubscription,

        /// <remarks/>
        campaignVertical,

        /// <remarks/>
        cashRefund,

        /// <remarks/>
        cashSale,

        /// <remarks/>
        check,

        /// <remarks/>
        charge,

        /// <remarks/>
        classification,

        /// <remarks/>
        consolidatedExchangeRate,

        /// <remarks/>
        contact,

        /// <remarks/>
        contactCategory,

        /// <remarks/>
        contactRole,

        /// <remarks/>
        costCategory,

        /// <remarks/>
        couponCode,

        /// <remarks/>
        creditMemo,

        /// <remarks/>
        crmCustomField,

        /// <remarks/>
        currency,

        /// <remarks/>
        currencyRate,

        /// <remarks/>
        customList,

        /// <remarks/>
        customPurchase,

        /// <remarks/>
        customRecord,

        /// <remarks/>
        customRecordCustomField,

        /// <remarks/>
        customRecordType,

        /// <remarks/>
        customSale,

        /// <remarks/>
        customSegment,

        /// <remarks/>
        customTransaction,

        /// <remarks/>
        customTransactionType,

        /// <remarks/>
        customer,

        /// <remarks/>
        customerCategory,

        /// <remarks/>
        customerDeposit,

        /// <remarks/>
        customerMessage,

        /// <remarks/>
        customerPayment,

        /// <remarks/>
        customerRefund,

        /// <remarks/>
        customerStatus,

        /// <remarks/>
        customerSubsidiaryRelationship,

        /// <remarks/>
        deposit,

        /// <remarks/>
        depositApplication,

        /// <remarks/>
        department,

        /// <remarks/>
        descriptionItem,

        /// <remarks/>
        discountItem,

        /// <remarks/>
        downloadItem,

        /// <remarks/>
        employee,

        /// <remarks/>
        entityCustomField,

        /// <remarks/>
        entityGroup,

        /// <remarks/>
        estimate,

        /// <remarks/>
        expenseCategory,

        /// <remarks/>
        expenseReport,

        /// <remarks/>
        fairValuePrice,

        /// <remarks/>
        file,

        /// <remarks/>
        folder,

        /// <remarks/>
        generalToken,

        /// <remarks/>
        giftCertificate,

        /// <remarks/>
        giftCertificateItem,

        /// <remarks/>
        globalAccountMapping,

        /// <remarks/>
        hcmJob,

        /// <remarks/>
        inboundShipment,

        /// <remarks/>
        interCompanyJournalEntry,

        /// <remarks/>
        interCompanyTransferOrder,

        /// <remarks/>
        inventoryAdjustment,

        /// <remarks/>
        inventoryCostRevaluation,

        /// <remarks/>
        inventoryItem,

        /// <remarks/>
        inventoryNumber,

        /// <remarks/>
        inventoryTransfer,

        /// <remarks/>
        invoice,

        /// <remarks/>
        itemAccountMapping,

        /// <remarks/>
        itemCustomField,

        /// <remarks/>
        itemDemandPlan,

        /// <remarks/>
        itemFulfillment,

        /// <remarks/>
        itemGroup,

        /// <remarks/>
        itemNumberCustomField,

        /// <remarks/>
        itemOptionCustomField,

        /// <remarks/>
        itemSupplyPlan,

        /// <remarks/>
        itemRevision,

        /// <remarks/>
        issue,

        /// <remarks/>
        job,

        /// <remarks/>
        jobStatus,

        /// <remarks/>
        jobType,

        /// <remarks/>
        itemReceipt,

        /// <remarks/>
        journalEntry,

        /// <remarks/>
        kitItem,

        /// <remarks/>
        leadSource,

        /// <remarks/>
        location,

        /// <remarks/>
        lotNumberedInventoryItem,

        /// <remarks/>
        lotNumberedAssemblyItem,

        /// <remarks/>
        markupItem,

        /// <remarks/>
        merchandiseHierarchyNode,

        /// <remarks/>
        message,

        /// <remarks/>
        manufacturingCostTemplate,

        /// <remarks/>
        manufacturingOperationTask,

        /// <remarks/>
        manufacturingRouting,

        /// <remarks/>
        nexus,

        /// <remarks/>
        nonInventoryPurchaseItem,

        /// <remarks/>
        nonInventoryResaleItem,

        /// <remarks/>
        nonInventorySaleItem,

        /// <remarks/>
        note,

        /// <remarks/>
        noteType,

        /// <remarks/>
        opportunity,

        /// <remarks/>
        otherChargePurchaseItem,

        /// <remarks/>
        otherChargeResaleItem,

        /// <remarks/>
        otherChargeSaleItem,

        /// <remarks/>
        otherCustomField,

        /// <remarks/>
        otherNameCategory,

        /// <remarks/>
        partner,

        /// <remarks/>
        partnerCategory,

        /// <remarks/>
        paycheck,

        /// <remarks/>
        paycheckJournal,

        /// <remarks/>
        paymentCard,

        /// <remarks/>
        paymentCardToken,

        /// <remarks/>
        paymentItem,

        /// <remarks/>
        paymentMethod,

        /// <remarks/>
        payrollItem,

        /// <remarks/>
        periodEndJournal,

        /// <remarks/>
        phoneCall,

        /// <remarks/>
        priceLevel,

        /// <remarks/>
        pricingGroup,

        /// <remarks/>
        projectTask,

        /// <remarks/>
        promotionCode,

        /// <remarks/>
        purchaseOrder,

        /// <remarks/>
        purchaseRequisition,

        /// <remarks/>
        resourceAllocation,

        /// <remarks/>
        returnAuthorization,

        /// <remarks/>
        revRecSchedule,

        /// <remarks/>
        revRecTemplate,

        /// <remarks/>
        salesOrder,

        /// <remarks/>
        salesRole,

        /// <remarks/>
        salesTaxItem,

        /// <remarks/>
        serializedInventoryItem,

        /// <remarks/>
        serializedAssemblyItem,

        /// <remarks/>
        servicePurchaseItem,

        /// <remarks/>
        serviceResaleItem,

        /// <remarks/>
        serviceSaleItem,

        /// <remarks/>
        solution,

        /// <remarks/>
        siteCategory,

        /// <remarks/>
        state,

        /// <remarks/>
        statisticalJournalEntry,

        /// <remarks/>
        subsidiary,

        /// <remarks/>
        subtotalItem,

        /// <remarks/>
        supportCase,

        /// <remarks/>
        supportCaseIssue,

        /// <remarks/>
        supportCaseOrigin,

        /// <remarks/>
        supportCasePriority,

        /// <remarks/>
        supportCaseStatus,

        /// <remarks/>
        supportCaseType,

        /// <remarks/>
        task,

        /// <remarks/>
        taxAcct,

        /// <remarks/>
        taxGroup,

        /// <remarks/>
        taxType,

        /// <remarks/>
        term,

        /// <remarks/>
        timeBill,

        /// <remarks/>
        timeSheet,

        /// <remarks/>
        topic,

        /// <remarks/>
        transferOrder,

        /// <remarks/>
        transactionBodyCustomField,

        /// <remarks/>
        transactionColumnCustomField,

        /// <remarks/>
        unitsType,

        /// <remarks/>
        usage,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute()]
        vendor,

        /// <remarks/>
        vendorCategory,

        /// <remarks/>
        vendorBill,

        /// <remarks/>
        vendorCredit,

        /// <remarks/>
        vendorPayment,

        /// <remarks/>
        vendorReturnAuthorization,

        /// <remarks/>
        vendorSubsidiaryRelationship,

        /// <remarks/>
        winLossReason,

        /// <remarks/>
        workOrder,

        /// <remarks/>
        workOrderIssue,

        /// <remarks/>
        workOrderCompletion,

        /// <remarks/>
        workOrderClose,
    }
}
