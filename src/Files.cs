/*
 * Plain data record pairing a name and URL with a long size; properties are settable without any
 * checks.
 */
namespace WpfApplication1
{
    public class Files
    {
        public string name { get; set; }
        public long size { get; set; }
        public string url { get; set; }
    }
}
