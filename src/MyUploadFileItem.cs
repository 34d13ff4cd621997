/*
 * Derives from AntDesign's UploadFileItem, adding only a parameterless constructor that calls the
 * base constructor.
 */
using AntDesign;
namespace Oblalix.Web.Foundation;
public class MyUploadFileItem : UploadFileItem
{
    public MyUploadFileItem():base()
    {

    }
}
