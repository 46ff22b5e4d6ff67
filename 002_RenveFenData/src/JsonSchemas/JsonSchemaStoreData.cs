/*
 * Holds a form's JSON schema text alongside its layout, title and size, and parses the schema on
 * demand.
 */
using Newtonsoft.Json;
using NJsonSchema;
using RenveFen.Utilities;
using System.Drawing;
using System.Drawing.Design;
using Newtonsoft.Json.Serialization;

namespace RenveFen.Data.JsonSchemas
{
	public class JsonSchemaStoreData
	{

        string schema;
		public string Schema { get => schema; set => schema = value; }
		string layoutData;
        public string LayoutData { get => layoutData; set => layoutData = value; }
        string formTitle;
		public string FormTitle { get => formTitle; set => formTitle = value; }
		Size formSize;
		public Size FormSize { get => formSize; set => formSize = value; }

		public JsonSchemaStoreData() { }

		public JsonSchema GetSchema()
		{ 
            // Blank or whitespace text gives an empty schema without parsing. Otherwise, parse
            // errors surface through Result wrapped in an AggregateException.
            if(string.IsNullOrWhiteSpace(Schema)) return new JsonSchema();
            return JsonSchema.FromJsonAsync(Schema).Result; //block on task as generateSchema can't be async
		}		
	}
}
