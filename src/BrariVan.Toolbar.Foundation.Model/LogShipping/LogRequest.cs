/*
 * Describes which logs to collect for one app. A LogRequest holds an app key and either no query
 * list, which means all of the app's logs, or a list of LogQuery path and file-filter pairs.
 * Requests can be parsed from "key/path/filter" strings and merged, and their queries are
 * normalized lazily the first time they are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
	public class LogQuery
	{
		public string Path { get; }
		public string FileFilter { get; }

		public LogQuery(string path = null, string fileFilter = null)
		{
			Path = path;
			FileFilter = fileFilter;
		}

		/// <summary>
		/// Yields "path/{filter}", "path/" or "{filter}", and null when both parts are null.
		/// </summary>
		public override string ToString()
		{
			string s = null;
			if (Path != null)
			{
				s = Path + '/';
			}

			if (FileFilter != null)
			{
				s = s + '{' + FileFilter + '}';
			}

			return s;
		}

		protected bool Equals(LogQuery other)
		{
			return Path == other.Path && FileFilter == other.FileFilter;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((LogQuery)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((Path != null ? Path.GetHashCode() : 0) * 397) ^ (FileFilter != null ? FileFilter.GetHashCode() : 0);
			}
		}
	}
	
	public class LogRequest
	{
		public string AppKey { get; }
		public IEnumerable<LogQuery> LogSubQueries => GetLogSubQueries();
		/// <summary>
		/// An empty query list still counts as a specific request, so only a null list means all
		/// logs.
		/// </summary>
		public bool AllAppsLog => _logSubQueries == null;

		private List<LogQuery> _logSubQueries;
		private volatile bool _normalized;
		
		public LogRequest(string appKey)
		{
			AppKey = appKey;
		}

		public LogRequest(string appKey, LogQuery logQuery)
			: this(appKey)
		{
			if (logQuery != null)
			{
				_logSubQueries = new List<LogQuery> {logQuery};
			}
		}
		
		public LogRequest(string appKey, IEnumerable<LogQuery> logQueries)
			: this(appKey)
		{
			if (logQueries != null)
			{
				_logSubQueries = new List<LogQuery>(logQueries.Where(query => query != null));
			}
		}

		public LogRequest(string appKey, params LogQuery[] logQueries) : this(appKey)
		{
			if (logQueries != null)
			{
				_logSubQueries = new List<LogQuery>(logQueries.Where(query => query != null));
			}
		}

		public LogRequest MergeLogRequest(LogRequest logRequest)
		{
			if (AppKey != logRequest.AppKey)
			{
				throw new InvalidOperationException("Can't merge different applications log queries");
			}
			// The clone owns its own copy of the list, so adding the other request's queries
			// leaves this instance unchanged; if either side asks for all logs, the result does
			// too.
			var clone = Clone();
			if (logRequest.AllAppsLog || clone.AllAppsLog)
			{
				clone._logSubQueries = null;
			}
			else
			{
				clone._logSubQueries.AddRange(logRequest._logSubQueries);
			}
			return clone;
		}

		public LogRequest Clone()
		{
			return new LogRequest(AppKey, _logSubQueries);
		}

		public static LogRequest Parse(string request)
		{
			if (string.IsNullOrEmpty(request))
			{
				return null;
			}

			var requestParts = request.Split('/').Select(s => s.Trim()).ToArray();

			if (requestParts.All(string.IsNullOrEmpty))
			{
				return null;
			}

			if (requestParts.Length == 1)
			{
				return new LogRequest(requestParts[0]);
			}

			if (string.IsNullOrWhiteSpace(requestParts.Last())) //ends with '/', which means it's a directory
			{
				var parts = requestParts.Where(s => !string.IsNullOrWhiteSpace(s));
				return new LogRequest(requestParts[0], parts.Any() ? new LogQuery(Path.Combine(requestParts.Skip(1).Take(requestParts.Length - 2).ToArray())) : null);
			}

			var newParts = requestParts.Skip(1).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
			LogQuery logQuery = null;
			if (newParts.Any())
			{
				if (newParts.Count > 1)
				{
					logQuery = new LogQuery(Path.Combine(requestParts.Skip(1).Take(requestParts.Length - 2).ToArray()), requestParts.Last());
				}
				else
				{
					logQuery = new LogQuery(null, newParts.Last());
				}
			}
			return new LogRequest(requestParts[0], logQuery);
		}
		
	    /// <summary>
	    /// Runs once per instance. Queries are deduplicated and sorted by path, with directory
	    /// queries (no filter) placed ahead of filtered ones. Each directory query then drops later
	    /// queries with the same path or a path beneath it, so Logs, Logs with {*.txt}, and
	    /// Logs\Sub reduce to Logs.
	    /// </summary>
	    private void NormalizeQueries()
	    {
	    	if (_normalized || _logSubQueries is null)
	    	{
	    		return;
	    	}
	    	// Set before the work so that every later read returns at once.
	    	_normalized = true;
	    	var crushedRequests = new List<LogQuery>(_logSubQueries.Distinct());
	    		
	    	LogQuery parentFilter = null;
	    	foreach (var query in _logSubQueries.Distinct().OrderBy(q => q.Path).ThenBy(query => query.FileFilter != null))
	    	{
	    		if (parentFilter != null)
	    		{
	    			if (query.Path == parentFilter.Path
	    				|| parentFilter.Path == string.Empty
	    				|| query.Path.StartsWith(parentFilter.Path + Path.DirectorySeparatorChar)
	    				|| query.Path.StartsWith(parentFilter.Path + Path.AltDirectorySeparatorChar))
	    			{
	    				crushedRequests.Remove(query);
	    			}
	    			else if (query.FileFilter == null)
	    			{
	    				parentFilter = query;
	    			}
	    		}
	    		// The first directory query seen becomes the parent for the queries after it.
	    		if (parentFilter == null && query.FileFilter == null)
	    		{
	    			parentFilter = query;
	    		}
	    	}
	    	_logSubQueries = crushedRequests;
	    }

		private IEnumerable<LogQuery> GetLogSubQueries()
		{
			NormalizeQueries();
			return _logSubQueries ?? Enumerable.Empty<LogQuery>();
		}

		public override string ToString()
		{
			if (AllAppsLog)
			{
				return $"[{AppKey}]";
			}

			// Uses the raw, unnormalized list, giving for example
			// "[AppA]/Logs/{*.log}|[AppA]/{*.txt}"; an empty list yields an empty string.
			return string.Join("|", _logSubQueries.Select(query => $"[{AppKey}]/" + query));
		}
	}
}
