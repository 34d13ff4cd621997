namespace Oblalix.Web.Foundation;
