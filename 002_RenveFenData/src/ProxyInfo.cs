/*
 * Holds proxy connection settings (address, domain, user name, password) in a value type whose
 * four string properties wrap private fields in optional enter/leave tracing. Each accessor first
 * asks the shared static logger whether to trace. If it declines, the accessor reads or writes the
 * field directly. Otherwise it records entry, takes a Stopwatch timestamp, performs the access,
 * and records leave with start and end timestamps plus either the result or the caught exception.
 * Because this is a struct, assigning it or passing it by value copies all four fields, so setting
 * a property on a copy leaves the original unchanged.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data;

/// <summary>
/// Encapsulates information about a proxy server, including network address and authentication credentials.
/// </summary>
/// <remarks>Use this structure to represent proxy configuration details, such as the server address, domain, and
/// user authentication. The type supports tracing of property access and modification for diagnostic and debugging
/// purposes. All properties are settable, allowing configuration of proxy credentials and target server after
/// construction.</remarks>
public struct ProxyInfo {
	/// <summary>
	/// Backing fields for the four properties. In default(ProxyInfo) or new ProxyInfo() all four
	/// are null, and the accessors store and return values as given, with no trimming or
	/// validation.
	/// </summary>
	string address;
	string domain;
	string username;
	string password;

	/// <summary>
	/// One logger shared by all ProxyInfo values and created when the type is initialized. Each
	/// accessor passes its own member name, such as "get_Address()", together with a traceLevel
	/// pair of "4".
	/// </summary>
	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ProxyInfo));

	/// <summary>
	/// Gets or sets the network address of the proxy server.
	/// </summary>
	public string Address {
		get {
			
			// The enter check passes only the member name and level. When it returns false, the
			// else branch reads the field with no timestamps and no logging.
			if (logger.ShouldTrace("get_Address()", [Tuple.Create("traceLevel", "4")])) {
				logger.TraceEnter("get_Address()", [Tuple.Create("traceLevel", "4")]);
				// Stopwatch.GetTimestamp returns raw high-resolution ticks. Both the start and the
				// end ticks are handed to TraceLeave rather than a computed duration.
				var startTimestamp = Stopwatch.GetTimestamp();
				string result;
				try {
					result = this.address;
				} catch (Exception ex) {
					// On an exception, the leave record is written under the name "$exception"
					// with the exception object. The bare throw then rethrows it with its original
					// stack trace.
					if (logger.ShouldTrace("get_Address()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("get_Address()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				// ShouldTrace is asked again here with the result under a null name, so whether
				// the leave record is written is decided separately from the enter record.
				if (logger.ShouldTrace("get_Address()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { result })) {
					logger.TraceLeave("get_Address()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
				}
				return result;
			}
			else {
				return this.address;
			}
		}

		set {
			// The setter's check already includes the incoming value under the name "value", and
			// the same name/value pair goes into TraceEnter.
			if (logger.ShouldTrace("set_Address(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { value })) {
				logger.TraceEnter("set_Address(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { value });
				var startTimestamp = Stopwatch.GetTimestamp();
				try {
					this.address = value;
				} catch (Exception ex) {
					if (logger.ShouldTrace("set_Address(String)", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("set_Address(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				// The setter's leave record carries only the timestamps, because a setter has no
				// result to report.
				if (logger.ShouldTrace("set_Address(String)", [Tuple.Create("traceLevel", "4")])) {
					logger.TraceLeave("set_Address(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp());
				}
			}
			else {
				// Untraced path: a plain field assignment, so null and empty strings are stored as
				// they are.
				this.address = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the name of the domain used to authenticate at the proxy.
	/// </summary>
	/// <remarks>Tracing is enabled for both get and set operations.</remarks>
	public string Domain {
		get {
			
			// Same gated enter/leave pattern as Address, under the member name "get_Domain()".
			if (logger.ShouldTrace("get_Domain()", [Tuple.Create("traceLevel", "4")])) {
				logger.TraceEnter("get_Domain()", [Tuple.Create("traceLevel", "4")]);
				var startTimestamp = Stopwatch.GetTimestamp();
				string result;
				try {
					result = this.domain;
				} catch (Exception ex) {
					if (logger.ShouldTrace("get_Domain()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("get_Domain()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				// The domain value is passed to the logger as the getter's result.
				if (logger.ShouldTrace("get_Domain()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { result })) {
					logger.TraceLeave("get_Domain()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
				}
				return result;
			}
			else {
				return this.domain;
			}
		}

		set {
			// The incoming domain is passed to both the check and TraceEnter under the name
			// "value".
			if (logger.ShouldTrace("set_Domain(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { value })) {
				logger.TraceEnter("set_Domain(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { value });
				var startTimestamp = Stopwatch.GetTimestamp();
				try {
					this.domain = value;
				} catch (Exception ex) {
					if (logger.ShouldTrace("set_Domain(String)", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("set_Domain(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("set_Domain(String)", [Tuple.Create("traceLevel", "4")])) {
					logger.TraceLeave("set_Domain(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp());
				}
			}
			else {
				this.domain = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the name of the user associated with the object.
	/// </summary>
	/// <remarks>The getter and setter include tracing for diagnostic purposes when tracing is enabled. Use the
	/// setter to update the user name and the getter to retrieve the current value.</remarks>
	public string UserName {
		get {
			
			// Same pattern again for the user name. Unlike the password, the user name is handed
			// to the logger in clear on both get and set.
			if (logger.ShouldTrace("get_UserName()", [Tuple.Create("traceLevel", "4")])) {
				logger.TraceEnter("get_UserName()", [Tuple.Create("traceLevel", "4")]);
				var startTimestamp = Stopwatch.GetTimestamp();
				string result;
				try {
					result = this.username;
				} catch (Exception ex) {
					if (logger.ShouldTrace("get_UserName()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("get_UserName()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("get_UserName()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { result })) {
					logger.TraceLeave("get_UserName()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
				}
				return result;
			}
			else {
				return this.username;
			}
		}

		set {
			// The check and TraceEnter receive the new user name, including null if that is what
			// is assigned.
			if (logger.ShouldTrace("set_UserName(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { value })) {
				logger.TraceEnter("set_UserName(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { value });
				var startTimestamp = Stopwatch.GetTimestamp();
				try {
					this.username = value;
				} catch (Exception ex) {
					if (logger.ShouldTrace("set_UserName(String)", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("set_UserName(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("set_UserName(String)", [Tuple.Create("traceLevel", "4")])) {
					logger.TraceLeave("set_UserName(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp());
				}
			}
			else {
				this.username = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the password used to authenticate at the proxy.
	/// </summary>
	/// <remarks>Access is traced when tracing is enabled; the password itself is not written to the trace.</remarks>
	public string Password {
		get {
			
			if (logger.ShouldTrace("get_Password()", [Tuple.Create("traceLevel", "4")])) {
				logger.TraceEnter("get_Password()", [Tuple.Create("traceLevel", "4")]);
				var startTimestamp = Stopwatch.GetTimestamp();
				string result;
				try {
					result = this.password;
				} catch (Exception ex) {
					if (logger.ShouldTrace("get_Password()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("get_Password()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				// The "***" literal stands in for the result in both the check and the leave
				// record, while the getter still returns the real field value.
				if (logger.ShouldTrace("get_Password()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { "***" })) {
					logger.TraceLeave("get_Password()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { "***" });
				}
				return result;
			}
			else {
				return this.password;
			}
		}

		set {
			// The incoming value is replaced by "***" for both the check and TraceEnter. A null,
			// empty or real password is therefore logged the same way, and the trace cannot tell
			// them apart.
			if (logger.ShouldTrace("set_Password(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { "***" })) {
				logger.TraceEnter("set_Password(String)", [Tuple.Create("traceLevel", "4")], new[] { "value" }, new object[] { "***" });
				var startTimestamp = Stopwatch.GetTimestamp();
				try {
					this.password = value;
				} catch (Exception ex) {
					// The exception path logs the exception object, not the assigned value.
					if (logger.ShouldTrace("set_Password(String)", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
						logger.TraceLeave("set_Password(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("set_Password(String)", [Tuple.Create("traceLevel", "4")])) {
					logger.TraceLeave("set_Password(String)", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp());
				}
			}
			else {
				// Untraced path stores the password directly.
				this.password = value;
			}
		}
	}
}
