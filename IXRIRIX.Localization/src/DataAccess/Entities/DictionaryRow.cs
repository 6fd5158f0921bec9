/*
 * One SelectAsDictionaryRowFrom row: the en column as Id, the chosen language column as
 * Translation.
 */
namespace IXRIRIX.Localization.DataAccess.Entities
{
    class DictionaryRow
    {
        public string Id
        {
            get;
            set;
        }

        public string Translation
        {
            get;
            set;
        }
    }
}
