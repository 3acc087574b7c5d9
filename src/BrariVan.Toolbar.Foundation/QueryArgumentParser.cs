/*
 * Parses a query string once into a NameValueCollection and answers presence and value lookups on
 * it. Null or empty input yields an empty collection, which the shared Empty instance also holds.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace BrariVan.Toolbar.Foundation
{
    public class QueryArgumentParser
    {
        public static readonly QueryArgumentParser Empty = new QueryArgumentParser(null);

        private readonly NameValueCollection _query;

        public QueryArgumentParser(string queryString)
        {
            _query = !string.IsNullOrEmpty(queryString)
                ? HttpUtility.ParseQueryString(queryString)
                : new NameValueCollection();
        }


        public bool ArgumentExists(string key)
        {
            // Compares keys exactly and case-sensitively, unlike the case-insensitive indexer used
            // by GetArgumentValue.
            return _query.AllKeys.FirstOrDefault(a => a == key) != null;
        }

        public string GetArgumentValue(string key)
        {
            return _query[key];
        }

        public string GetMandatoryArgumentValue(string key)
        {
            var result = this.GetArgumentValue(key);
            // Only a missing key yields null here. A key with an empty value, such as 'a=',
            // returns an empty string and passes.
            if (result == null)
            {
                throw new ArgumentException($"Query argument '{key}' not found", key);
            }

            return result;
        }
    }
}
