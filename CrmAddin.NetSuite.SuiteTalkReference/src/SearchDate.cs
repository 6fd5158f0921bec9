namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.core_2020_1.platform.webservices.netsuite.com")]
    public enum SearchDate {
        
        /// <remarks/>
        fiscalHalfBeforeLast,
        
        /// <remarks/>
        fiscalHalfBeforeLastToDate,
        
        /// <remarks/>
        fiscalQuarterBeforeLast,
        
        /// <remarks/>
        fiscalQuarterBeforeLastToDate,
        
        /// <remarks/>
        fiscalYearBeforeLast,
        
        /// <remarks/>
        fiscalYearBeforeLastToDate,
        
        /// <remarks/>
        fiveDaysAgo,
        
        /// <remarks/>
        fiveDaysFromNow,
        
        /// <remarks/>
        fourDaysAgo,
        
        /// <remarks/>
        fourDaysFromNow,
        
        /// <remarks/>
        fourWeeksStartingThisWeek,
        
        /// <remarks/>
        lastBusinessWeek,
        
        /// <remarks/>
        lastFiscalHalf,
        
        /// <remarks/>
        lastFiscalHalfOneFiscalYearAgo,
        
        /// <remarks/>
        lastFiscalHalfToDate,
        
        /// <remarks/>
        lastFiscalQuarter,
        
        /// <remarks/>
        lastFiscalQuarterOneFiscalYearAgo,
        
        /// <remarks/>
        lastFiscalQuarterToDate,
        
        /// <remarks/>
        lastFiscalQuarterTwoFiscalYearsAgo,
        
        /// <remarks/>
        lastFiscalYear,
        
        /// <remarks/>
        lastFiscalYearToDate,
        
        /// <remarks/>
        lastMonth,
        
        /// <remarks/>
        lastMonthOneFiscalQuarterAgo,
        
        /// <remarks/>
        lastMonthOneFiscalYearAgo,
        
        /// <remarks/>
        lastMonthToDate,
        
        /// <remarks/>
        lastMonthTwoFiscalQuartersAgo,
        
        /// <remarks/>
        lastMonthTwoFiscalYearsAgo,
        
        /// <remarks/>
        lastRollingHalf,
        
        /// <remarks/>
        lastRollingQuarter,
        
        /// <remarks/>
        lastRollingYear,
        
        /// <remarks/>
        lastWeek,
        
        /// <remarks/>
        lastWeekToDate,
        
        /// <remarks/>
        monthAfterNext,
        
        /// <remarks/>
        monthAfterNextToDate,
        
        /// <remarks/>
        monthBeforeLast,
        
        /// <remarks/>
        monthBeforeLastToDate,
        
        /// <remarks/>
        nextBusinessWeek,
        
        /// <remarks/>
        nextFiscalHalf,
        
        /// <remarks/>
        nextFiscalQuarter,
        
        /// <remarks/>
        nextFiscalYear,
        
        /// <remarks/>
        nextFourWeeks,
        
        /// <remarks/>
        nextMonth,
        
        /// <remarks/>
        nextOneHalf,
        
        /// <remarks/>
        nextOneMonth,
        
        /// <remarks/>
        nextOneQuarter,
        
        /// <remarks/>
        nextOneWeek,
        
        /// <remarks/>
        nextOneYear,
        
        /// <remarks/>
        nextWeek,
        
        /// <remarks/>
        ninetyDaysAgo,
        
        /// <remarks/>
        ninetyDaysFromNow,
        
        /// <remarks/>
        oneYearBeforeLast,
        
        /// <remarks/>
        previousFiscalQuartersLastFiscalYear,
        
        /// <remarks/>
        previousFiscalQuartersThisFiscalYear,
        
        /// <remarks/>
        previousMonthsLastFiscalHalf,
        
        /// <remarks/>
        previousMonthsLastFiscalQuarter,
        
        /// <remarks/>
        previousMonthsLastFiscalYear,
        
        /// <remarks/>
        previousMonthsSameFiscalHalfLastFiscalYear,
        
        /// <remarks/>
        previousMonthsSameFiscalQuarterLastFiscalYear,
        
        /// <remarks/>
        previousMonthsThisFiscalHalf,
        
        /// <remarks/>
        previousMonthsThisFiscalQuarter,
        
        /// <remarks/>
        previousMonthsThisFiscalYear,
        
        /// <remarks/>
        previousOneDay,
        
        /// <remarks/>
        previousOneHalf,
        
        /// <remarks/>
        previousOneMonth,
        
        /// <remarks/>
        previousOneQuarter,
        
        /// <remarks/>
        previousOneWeek,
        
        /// <remarks/>
        previousOneYear,
        
        /// <remarks/>
        previousRollingHalf,
        
        /// <remarks/>
        previousRollingQuarter,
        
        /// <remarks/>
        previousRollingYear,
        
        /// <remarks/>
        sameDayFiscalQuarterBeforeLast,
        
        /// <remarks/>
        sameDayFiscalYearBeforeLast,
        
        /// <remarks/>
        sameDayLastFiscalQuarter,
        
        /// <remarks/>
        sameDayLastFiscalYear,
        
        /// <remarks/>
        sameDayLastMonth,
        
        /// <remarks/>
        sameDayLastWeek,
        
        /// <remarks/>
        sameDayMonthBeforeLast,
        
        /// <remarks/>
        sameDayWeekBeforeLast,
        
        /// <remarks/>
        sameFiscalHalfLastFiscalYear,
        
        /// <remarks/>
        sameFiscalHalfLastFiscalYearToDate,
        
        /// <remarks/>
        sameFiscalQuarterFiscalYearBeforeLast,
        
        /// <remarks/>
        sameFiscalQuarterLastFiscalYear,
        
        /// <remarks/>
        sameFiscalQuarterLastFiscalYearToDate,
        
        /// <remarks/>
        sameMonthFiscalQuarterBeforeLast,
        
        /// <remarks/>
        sameMonthFiscalYearBeforeLast,
        
        /// <remarks/>
        sameMonthLastFiscalQuarter,
        
        /// <remarks/>
        sameMonthLastFiscalQuarterToDate,
        
        /// <remarks/>
        sameMonthLastFiscalYear,
        
        /// <remarks/>
        sameMonthLastFiscalYearToDate,
        
        /// <remarks/>
        sameWeekFiscalYearBeforeLast,
        
        /// <remarks/>
        sameWeekLastFiscalYear,
        
        /// <remarks/>
        sixtyDaysAgo,
        
        /// <remarks/>
        sixtyDaysFromNow,
        
        /// <remarks/>
        startOfFiscalHalfBeforeLast,
        
        /// <remarks/>
        startOfFiscalQuarterBeforeLast,
        
        /// <remarks/>
        startOfFiscalYearBeforeLast,
        
        /// <remarks/>
        startOfLastBusinessWeek,
        
        /// <remarks/>
        startOfLastFiscalHalf,
        
        /// <remarks/>
        startOfLastFiscalHalfOneFiscalYearAgo,
        
        /// <remarks/>
        startOfLastFiscalQuarter,
        
        /// <remarks/>
        startOfLastFiscalQuarterOneFiscalYearAgo,
        
        /// <remarks/>
        startOfLastFiscalYear,
        
        /// <remarks/>
        startOfLastMonth,
        
        /// <remarks/>
        startOfLastMonthOneFiscalQuarterAgo,
        
        /// <remarks/>
        startOfLastMonthOneFiscalYearAgo,
        
        /// <remarks/>
        startOfLastRollingHalf,
        
        /// <remarks/>
        startOfLastRollingQuarter,
        
        /// <remarks/>
        startOfLastRollingYear,
        
        /// <remarks/>
        startOfLastWeek,
        
        /// <remarks/>
        startOfMonthBeforeLast,
        
        /// <remarks/>
        startOfNextBusinessWeek,
        
        /// <remarks/>
        startOfNextFiscalHalf,
        
        /// <remarks/>
        startOfNextFiscalQuarter,
        
        /// <remarks/>
        startOfNextFiscalYear,
        
        /// <remarks/>
        startOfNextMonth,
        
        /// <remarks/>
        startOfNextWeek,
        
        /// <remarks/>
        startOfPreviousRollingHalf,
        
        /// <remarks/>
        startOfPreviousRollingQuarter,
        
        /// <remarks/>
        startOfPreviousRollingYear,
        
        /// <remarks/>
        startOfSameFiscalHalfLastFiscalYear,
        
        /// <remarks/>
        startOfSameFiscalQuarterLastFiscalYear,
        
        /// <remarks/>
        startOfSameMonthLastFiscalQuarter,
        
        /// <remarks/>
        startOfSameMonthLastFiscalYear,
        
        /// <remarks/>
        startOfThisBusinessWeek,
        
        /// <remarks/>
        startOfThisFiscalHalf,
        
        /// <remarks/>
        startOfThisFiscalQuarter,
        
        /// <remarks/>
        startOfThisFiscalYear,
        
        /// <remarks/>
        startOfThisMonth,
        
        /// <remarks/>
        startOfThisWeek,
        
        /// <remarks/>
        startOfThisYear,
        
        /// <remarks/>
        startOfWeekBeforeLast,
        
        /// <remarks/>
        tenDaysAgo,
        
        /// <remarks/>
        tenDaysFromNow,
        
        /// <remarks/>
        thirtyDaysAgo,
        
        /// <remarks/>
        thirtyDaysFromNow,
        
        /// <remarks/>
        thisBusinessWeek,
        
        /// <remarks/>
        thisFiscalHalf,
        
        /// <remarks/>
        thisFiscalHalfToDate,
        
        /// <remarks/>
        thisFiscalQuarter,
        
        /// <remarks/>
        thisFiscalQuarterToDate,
        
        /// <remarks/>
        thisFiscalYear,
        
        /// <remarks/>
        thisFiscalYearToDate,
        
        /// <remarks/>
        thisMonth,
        
        /// <remarks/>
        thisMonthToDate,
        
        /// <remarks/>
        thisRollingHalf,
        
        /// <remarks/>
        thisRollingQuarter,
        
        /// <remarks/>
        thisRollingYear,
        
        /// <remarks/>
        thisWeek,
        
        /// <remarks/>
        thisWeekToDate,
        
        /// <remarks/>
        thisYear,
        
        /// <remarks/>
        threeDaysAgo,
        
        /// <remarks/>
        threeDaysFromNow,
        
        /// <remarks/>
        threeFiscalQuartersAgo,
        
        /// <remarks/>
        threeFiscalQuartersAgoToDate,
        
        /// <remarks/>
        threeFiscalYearsAgo,
        
        /// <remarks/>
        threeFiscalYearsAgoToDate,
        
        /// <remarks/>
        threeMonthsAgo,
        
        /// <remarks/>
        threeMonthsAgoToDate,
        
        /// <remarks/>
        today,
        
        /// <remarks/>
        tomorrow,
        
        /// <remarks/>
        twoDaysAgo,
        
        /// <remarks/>
        twoDaysFromNow,
        
        /// <remarks/>
        weekAfterNext,
        
        /// <remarks/>
        weekAfterNextToDate,
        
        /// <remarks/>
        weekBeforeLast,
        
        /// <remarks/>
        weekBeforeLastToDate,
        
        /// <remarks/>
        yesterday,
    }
}
