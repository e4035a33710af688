/*
 * Static entry points that forward parsing to JsonNode; Create builds an empty object node by
 * parsing an empty literal.
 */
using System.Collections.Generic;

namespace Util {
	public static class Json {
		public static JsonNode Parse(string aJSON) {
			return JsonNode.Parse(aJSON);
		}
 
		public static IEnumerable<JsonNode> IterativeParse(string aJSON) {
			foreach (JsonNode n in JsonNode.IterativeParse(aJSON))
				yield return n;
		}
 
		public static JsonNode Create() {
			return JsonNode.Parse("{}");
		}
	}
}
