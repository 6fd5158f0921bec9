/*
 * Pairs a title with a single untyped item, both set only through the constructor.
 */
namespace IXRIRIX.Presentation.Misc
{
    public class GroupStatePlain
    {
        public GroupStatePlain(string title, object item)
        {
            this.Title = title;
            this.Item = item;
        }

        public string Title { get; }

        public object Item { get; }
    }
}
