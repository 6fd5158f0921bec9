namespace IXRIRIX.Common.CrmAddin.CommonRelatedRecordTypes { }
