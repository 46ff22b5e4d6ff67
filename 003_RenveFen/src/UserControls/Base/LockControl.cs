/*
 * Defines a base refresh control that keeps a Lock parsed from refreshed XML data, along with an
 * identity map and a last-status string. ProcessUpdateLocalData fills ThisLock and returns it to
 * callers inside the result dictionary. OnClose asks the server to drop the screen lock before
 * handing off to the base close. Every member is wrapped in the same trace pattern: enter and
 * leave are logged at a fixed trace level, and exceptions are logged and then rethrown unchanged.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Helpers.Objects;
using static RenveFen.Helpers.Utils;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;

#endregion

namespace RenveFen.UserControls.Base{
	public class LockControl : RefreshControl{
		/// <summary>
		/// Set by ProcessUpdateLocalData and cleared by OnClose; it stays null until the first
		/// refresh that carries data.
		/// </summary>
		private Lock _thisLock;

		protected string                 _lastStatus;
		/// <summary>
		/// Set to an empty dictionary in the constructor, so the Identity getter never wraps a null
		/// map.
		/// </summary>
		protected Dictionary<string, string> _identity;

		private IContainer components;

		/// <summary>
		/// One logger is shared by all instances and is used only by the trace wrappers.
		/// </summary>
		private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(LockControl));

		public RefreshData Identity{
			get{
				Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","3")};
				// startTimestamp is taken only when the enter trace runs, and ShouldTrace is
				// checked again at leave. If leave is traced but enter was not, the leave entry
				// gets a start timestamp of 0.
				long                    startTimestamp = 0L;if(Log.ShouldTrace("get_Identity()",propRes,null,null)){Log.TraceEnter("get_Identity()",propRes,null,null);startTimestamp = Stopwatch.GetTimestamp();}
				// The failed flag stops the finally block from logging a normal leave after the
				// catch block has already logged the exception.
				bool                    failed = false;RefreshData result = null;try{
				// A new RefreshData is built from the same dictionary on each read, so two reads
				// return distinct objects.
				result = new RefreshData(_identity);return result;}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("get_Identity()",propRes,exNames,exValues))Log.TraceLeave("get_Identity()",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed){string[] retNames = new string[]{null};object[] retValues = new object[]{result};if(Log.ShouldTrace("get_Identity()",propRes,retNames,retValues))Log.TraceLeave("get_Identity()", propRes,startTimestamp,Stopwatch.GetTimestamp(),retNames,retValues);}}
			}
		}

		protected Lock ThisLock{
			get{
				Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","3")};
				long                    startTimestamp = 0L;if(Log.ShouldTrace("get_ThisLock()",propRes,null,null)){Log.TraceEnter("get_ThisLock()",propRes,null,null);startTimestamp = Stopwatch.GetTimestamp();}
				bool                    failed = false;Lock result = null;try{result = _thisLock;return result;}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("get_ThisLock()",propRes,exNames,exValues))Log.TraceLeave("get_ThisLock()",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed){string[] retNames = new string[]{null};object[] retValues = new object[]{result};if(Log.ShouldTrace("get_ThisLock()",propRes,retNames,retValues))Log.TraceLeave("get_ThisLock()", propRes,startTimestamp,Stopwatch.GetTimestamp(),retNames,retValues);}}
			}
			set{
				string[] paramNames = new string[]{"value"};object[] args = new object[]{value};Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","3")};
				long startTimestamp = 0L;if(Log.ShouldTrace("set_ThisLock(Lock)",propRes,paramNames,args)){Log.TraceEnter("set_ThisLock(Lock)",propRes,paramNames,args);startTimestamp = Stopwatch.GetTimestamp();}
				bool failed = false;try{_thisLock = value;}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("set_ThisLock(Lock)",propRes,exNames,exValues))Log.TraceLeave("set_ThisLock(Lock)",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed && Log.ShouldTrace("set_ThisLock(Lock)",propRes,null,null))Log.TraceLeave("set_ThisLock(Lock)", propRes,startTimestamp,Stopwatch.GetTimestamp(),null,null);}
			}
		}

		public LockControl(){
			Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","5")};
			long                    startTimestamp = 0L;if(Log.ShouldTrace(".ctor()",propRes,null,null)){Log.TraceEnter(".ctor()",propRes,null,null);startTimestamp = Stopwatch.GetTimestamp();}
			// Both fields are set before InitializeComponent runs, so they are non-null even if
			// designer setup throws.
			_identity   = new Dictionary<string, string>();
			_lastStatus = string.Empty;

			bool                    failed = false;try{
			InitializeComponent();}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace(".ctor()",propRes,exNames,exValues))Log.TraceLeave(".ctor()",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed && Log.ShouldTrace(".ctor()",propRes,null,null))Log.TraceLeave(".ctor()", propRes,startTimestamp,Stopwatch.GetTimestamp(),null,null);}
		}

		/// <summary>
		/// Trace level 1 is the lowest used in this class, which marks close as the most prominent
		/// traced event here.
		/// </summary>
		public override void OnClose(){
			Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","1")};
			long                    startTimestamp = 0L;if(Log.ShouldTrace("OnClose()",propRes,null,null)){Log.TraceEnter("OnClose()",propRes,null,null);startTimestamp = Stopwatch.GetTimestamp();}
			bool                    failed = false;try{
			// In the designer, the method returns before any server call. The outer finally still
			// logs the leave.
			if (DesignMode){
				return;
			}

			try{
				// The lock is cleared whether or not the server was reachable. Only the removal
				// request depends on ServerUnavailable and on LockInfo.Screen being non-empty.
				if (ThisLock is not null){
					if (!Program.MainTCForm.ServerUnavailable && !string.IsNullOrEmpty(LockInfo.Screen)){
						// If this call throws, ThisLock stays set and base.OnClose is skipped. The
						// error goes to Program.HandleError instead of the caller.
						ServerPostCall<string>("Lock/RemoveScreenLock", new Dictionary<string, object>(){ { "LockInfo", LockInfo } });
					}

					ThisLock = null;
				}

				base.OnClose();
			}catch (Exception e){
				Program.HandleError(e);
			}}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("OnClose()",propRes,exNames,exValues))Log.TraceLeave("OnClose()",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed && Log.ShouldTrace("OnClose()",propRes,null,null))Log.TraceLeave("OnClose()", propRes,startTimestamp,Stopwatch.GetTimestamp(),null,null);}
		}

		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data){
			string[]                paramNames = new string[]{"data"};object[] args = new object[]{data};Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","4")};
			long                    startTimestamp = 0L;if(Log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)",propRes,paramNames,args)){Log.TraceEnter("ProcessUpdateLocalData(XPathNavigator)",propRes,paramNames,args);startTimestamp = Stopwatch.GetTimestamp();}
			// The base result is built first, so the dictionary holds the base entries whether or
			// not lock data follows.
			bool                    failed = false;Dictionary<string, object> obj = null;try{obj = base.ProcessUpdateLocalData(data);

			// With null data, the base dictionary is returned unchanged and ThisLock keeps its
			// previous value.
			if (data is null){
				return obj;
			}

			// Each refresh replaces the held lock with a freshly parsed one instead of merging
			// into it.
			ThisLock               = data.ParseAndCreateFromXML<Lock>();
			// The indexer overwrites any "Lock" entry the base may already have put in the
			// dictionary.
			obj["Lock"] = ThisLock;
			return obj;}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)",propRes,exNames,exValues))Log.TraceLeave("ProcessUpdateLocalData(XPathNavigator)",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed){string[] retNames = new string[]{null};object[] retValues = new object[]{obj};if(Log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)",propRes,retNames,retValues))Log.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", propRes,startTimestamp,Stopwatch.GetTimestamp(),retNames,retValues);}}
		}

		protected override void Dispose(bool disposing){
			string[]         paramNames = new string[]{"disposing"};object[] args       = new object[]{disposing};Tuple<string, string>[] propRes    = new Tuple<string, string>[] {Tuple.Create("traceLevel","2")};
			long startTimestamp = 0L;if(Log.ShouldTrace("Dispose(Boolean)",propRes,paramNames,args)){Log.TraceEnter("Dispose(Boolean)",propRes,paramNames,args);startTimestamp = Stopwatch.GetTimestamp();}
			// The container is disposed only on an explicit Dispose, not during finalization, and
			// the base is disposed in both cases.
			bool failed = false;try{if (disposing && ( components != null )){
				components.Dispose();
			}

			base.Dispose(disposing);}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("Dispose(Boolean)",propRes,exNames,exValues))Log.TraceLeave("Dispose(Boolean)",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed && Log.ShouldTrace("Dispose(Boolean)",propRes,null,null))Log.TraceLeave("Dispose(Boolean)", propRes,startTimestamp,Stopwatch.GetTimestamp(),null,null);}
		}

		/// <summary>
		/// Designer layout: layout is suspended while the scaling, buffering, name and size are
		/// set, then resumed without forcing an immediate layout pass.
		/// </summary>
		private void InitializeComponent(){
			Tuple<string, string>[] propRes = new Tuple<string, string>[] {Tuple.Create("traceLevel","5")};
			long                    startTimestamp = 0L;if(Log.ShouldTrace("InitializeComponent()",propRes,null,null)){Log.TraceEnter("InitializeComponent()",propRes,null,null);startTimestamp = Stopwatch.GetTimestamp();}
			bool                    failed = false;try{SuspendLayout();
			AutoScaleDimensions = new(6F,13F);
			AutoScaleMode       = AutoScaleMode.Font;
			DoubleBuffered      = true;
			Name                = "LockControl";
			Size                = new Size(504,419);
			ResumeLayout(false);}catch(Exception exception){failed = true;string[] exNames = new string[]{"$exception"};object[] exValues = new object[]{exception};if(Log.ShouldTrace("InitializeComponent()",propRes,exNames,exValues))Log.TraceLeave("InitializeComponent()",propRes,startTimestamp,Stopwatch.GetTimestamp(),exNames,exValues);throw ;}finally{if(!failed && Log.ShouldTrace("InitializeComponent()",propRes,null,null))Log.TraceLeave("InitializeComponent()", propRes,startTimestamp,Stopwatch.GetTimestamp(),null,null);}
		}
	}
}
