/*
 * A model for a special that holds only its description text.
 */
namespace TemplateApp.Models
{
	public class Special
	{
		public string DESCRIPTION { get; set; }

		public Special()
		{
		}
	}
}
