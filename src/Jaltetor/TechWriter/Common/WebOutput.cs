namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// A set of web pages: the HTML output, published as a site.
    /// </summary>
    public class WebOutput : HtmlOutput
    {
        public WebOutput(string name, string fileName) : base(name, fileName)
        {
        }

        public WebOutput()
        {
        }
    }
}
