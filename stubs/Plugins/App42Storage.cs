// App42 stand-in: the storage service (JSON documents per database and collection, key/value and query finds, paging) on the local data server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using com.shephertz.app42.paas.sdk.csharp.util;

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
	public enum Operator { EQUALS, OR }

	public class Query { internal Func<JsonObject, bool> matches; internal Query(Func<JsonObject, bool> m) { matches = m; } }

	public static class QueryBuilder
	{
		public static Query Build(string key, object value, Operator op)
		{
			// Only EQUALS is taken as a comparison in this stub, and any other operator throws.
			// App42's query builder also has comparisons such as NOT_EQUALS, GREATER_THAN and
			// LIKE.
			if (op != Operator.EQUALS) throw new App42Exception(op + " is not a comparison");
			return new Query(d => Server.Text(d[key]) == value?.ToString());
		}
		public static Query CompoundOperator(Query q1, Operator op, Query q2)
		{
			// Only OR joins two queries in this stub. App42 can also join them with AND.
			if (op != Operator.OR) throw new App42Exception(op + " does not join queries");
			return new Query(d => q1.matches(d) || q2.matches(d));
		}
	}

	public class Storage
	{
		public class JSONDocument { public string docId, jsonDoc; }
		readonly List<JSONDocument> docs;
		internal Storage(IEnumerable<KeyValuePair<string, JsonNode>> found) { docs = found.Select(p => new JSONDocument { docId = p.Key, jsonDoc = p.Value.ToJsonString() }).ToList(); }
		public IList<JSONDocument> GetJsonDocList() { return docs; }
	}

	public class StorageService
	{
		int offset;

		// Skips this many documents in the next find.
		public void SetPageOffset(int offset) { this.offset = offset; }

		static JsonObject Collection(JsonObject data, string db, string collection) { return Server.Obj(Server.Obj(Server.Obj(data, "storage"), db), collection); }
		static JsonObject Parse(string json) { return JsonNode.Parse(json).AsObject(); }

		void Find(string db, string collection, Func<string, JsonObject, bool> match, App42CallBack callback)
		{
			int skip = offset;
			offset = 0;
			Server.Call(callback, data =>
			{
				var found = Collection(data, db, collection).Where(p => match(p.Key, p.Value.AsObject())).Skip(skip).ToList();
				if (found.Count == 0) throw new App42NotFoundException("No document found in " + db + "/" + collection);
				return new Storage(found);
			});
		}
		public void FindDocumentByKeyValue(string db, string collection, string key, string value, App42CallBack callback) { Find(db, collection, (id, d) => Server.Text(d[key]) == value, callback); }
		public void FindDocumentById(string db, string collection, string docId, App42CallBack callback) { Find(db, collection, (id, d) => id == docId, callback); }
		public void FindDocumentsByQuery(string db, string collection, Query query, App42CallBack callback) { Find(db, collection, (id, d) => query.matches(d), callback); }

		public void InsertJSONDocument(string db, string collection, string json, App42CallBack callback)
		{
			Server.Call(callback, data =>
			{
				var doc = new KeyValuePair<string, JsonNode>(Guid.NewGuid().ToString("N").Substring(0, 24), Parse(json));
				Collection(data, db, collection).Add(doc);
				return new Storage(new[] { doc });
			});
		}
		public void AddOrUpdateKeys(string db, string collection, string docId, string json, App42CallBack callback)
		{
			Server.Call(callback, data =>
			{
				if (!(Collection(data, db, collection)[docId] is JsonObject doc)) throw new App42NotFoundException("Document " + docId + " not found");
				foreach (var p in Parse(json).ToList()) doc[p.Key] = p.Value?.DeepClone();
				return new Storage(new[] { new KeyValuePair<string, JsonNode>(docId, doc) });
			});
		}
		public void DeleteDocumentById(string db, string collection, string docId, App42CallBack callback)
		{
			Server.Call(callback, data =>
			{
				JsonObject c = Collection(data, db, collection);
				if (!c.TryGetPropertyValue(docId, out JsonNode doc) || !c.Remove(docId)) throw new App42NotFoundException("Document " + docId + " not found");
				return new Storage(new[] { new KeyValuePair<string, JsonNode>(docId, doc) });
			});
		}
	}
}
