/*
 * Carries a template text, left and right delimiters and a dictionary of values as one request
 * model. The constructor creates the dictionary, so it is not null at start.
 */
using System.Collections.Generic;

namespace TelneVia.NET.DbProviderModels
{
	public class ParseTemplateTextApiModel
	{
		#region [ COSTRUTTORI ]

		public ParseTemplateTextApiModel() {
			values = new Dictionary<string, object>();
		}

		#endregion

		#region [ PROPRIETÀ ]

		public string templateText {  get; set; }

		public string limiterRight {  get; set; }

		public string limiterLeft {  get; set; }

		public Dictionary<string, object> values { get; set; }

		#endregion
	}
}
