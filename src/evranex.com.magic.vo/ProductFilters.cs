/*
 * A named filter with a range string, both set at construction.
 */
namespace evranex.com.magic.vo
{
    public class ProductFilters
    {
        public string Name { get; set; }
        public string Range { get; set; }

        /// <summary>
        /// The only constructor, so instances cannot be made without both values.
        /// </summary>
        public ProductFilters(string strName, string strRange)
        {
            Name = strName;
            Range = strRange;
        }
    }
}
