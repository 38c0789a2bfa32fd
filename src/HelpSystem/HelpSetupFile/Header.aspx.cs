public partial class Header : System.Web.UI.Page
{
}
