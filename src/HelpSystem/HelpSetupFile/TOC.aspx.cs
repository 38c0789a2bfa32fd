public partial class TOC : System.Web.UI.Page
{
}
