/*
 * Plain data holder that pairs an element id with its display name.
 */
namespace Weldemex.BI.Data
{
    public class MenuElement
    {
        public int ElementId { get; set; }
        public string Name { get; set; }
    }
}
