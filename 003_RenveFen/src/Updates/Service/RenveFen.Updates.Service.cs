namespace RenveFen.Updates.Service {
    using System.Diagnostics;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetUpdateListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal GetUpdateListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            const string __method = ".ctor(Object[], Exception, Boolean, Object)";
            var __config = new[] { System.Tuple.Create("traceLevel", "2") };
            var __names = new[] { "results", "exception", "cancelled", "userState" };
            var __values = new object[] { results, exception, cancelled, userState };
            long __start = 0;
            if (Log.ShouldTrace(__method, __config, __names, __values)) {
                Log.TraceEnter(__method, __config, __names, __values);
                __start = Stopwatch.GetTimestamp();
            }

            try {
                this.results = results;
            } catch (System.Exception __ex) {
                var __exNames = new[] { "$exception" };
                var __exValues = new object[] { __ex };
                if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                }
                throw;
            }
            if (Log.ShouldTrace(__method, __config, null, null)) {
                Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        public UpdateDetail[] Result {
            get {
                const string __method = "get_Result()";
                var __config = new[] { System.Tuple.Create("traceLevel", "3") };
                long __start = 0;
                if (Log.ShouldTrace(__method, __config, null, null)) {
                    Log.TraceEnter(__method, __config, null, null);
                    __start = Stopwatch.GetTimestamp();
                }

                UpdateDetail[] __rtn;
                try {
                    RaiseExceptionIfNecessary();
                    __rtn = ((UpdateDetail[])(this.results[0]));
                } catch (System.Exception __ex) {
                    var __exNames = new[] { "$exception" };
                    var __exValues = new object[] { __ex };
                    if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                        Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                    }
                    throw;
                }
                var __rtnNames = new string[] { null };
                var __rtnValues = new object[] { __rtn };
                if (Log.ShouldTrace(__method, __config, __rtnNames, __rtnValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __rtnNames, __rtnValues);
                }
                return __rtn;
            }
        }
        
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GetUpdateListCompletedEventArgs));
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AddUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal AddUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            const string __method = ".ctor(Object[], Exception, Boolean, Object)";
            var __config = new[] { System.Tuple.Create("traceLevel", "2") };
            var __names = new[] { "results", "exception", "cancelled", "userState" };
            var __values = new object[] { results, exception, cancelled, userState };
            long __start = 0;
            if (Log.ShouldTrace(__method, __config, __names, __values)) {
                Log.TraceEnter(__method, __config, __names, __values);
                __start = Stopwatch.GetTimestamp();
            }

            try {
                this.results = results;
            } catch (System.Exception __ex) {
                var __exNames = new[] { "$exception" };
                var __exValues = new object[] { __ex };
                if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                }
                throw;
            }
            if (Log.ShouldTrace(__method, __config, null, null)) {
                Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        public string Result {
            get {
                const string __method = "get_Result()";
                var __config = new[] { System.Tuple.Create("traceLevel", "3") };
                long __start = 0;
                if (Log.ShouldTrace(__method, __config, null, null)) {
                    Log.TraceEnter(__method, __config, null, null);
                    __start = Stopwatch.GetTimestamp();
                }

                string __rtn;
                try {
                    RaiseExceptionIfNecessary();
                    __rtn = ((string)(this.results[0]));
                } catch (System.Exception __ex) {
                    var __exNames = new[] { "$exception" };
                    var __exValues = new object[] { __ex };
                    if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                        Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                    }
                    throw;
                }
                var __rtnNames = new string[] { null };
                var __rtnValues = new object[] { __rtn };
                if (Log.ShouldTrace(__method, __config, __rtnNames, __rtnValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __rtnNames, __rtnValues);
                }
                return __rtn;
            }
        }
        
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(AddUpdateCompletedEventArgs));
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal GetUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            const string __method = ".ctor(Object[], Exception, Boolean, Object)";
            var __config = new[] { System.Tuple.Create("traceLevel", "2") };
            var __names = new[] { "results", "exception", "cancelled", "userState" };
            var __values = new object[] { results, exception, cancelled, userState };
            long __start = 0;
            if (Log.ShouldTrace(__method, __config, __names, __values)) {
                Log.TraceEnter(__method, __config, __names, __values);
                __start = Stopwatch.GetTimestamp();
            }

            try {
                this.results = results;
            } catch (System.Exception __ex) {
                var __exNames = new[] { "$exception" };
                var __exValues = new object[] { __ex };
                if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                }
                throw;
            }
            if (Log.ShouldTrace(__method, __config, null, null)) {
                Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        public ProgramUpdate Result {
            get {
                const string __method = "get_Result()";
                var __config = new[] { System.Tuple.Create("traceLevel", "3") };
                long __start = 0;
                if (Log.ShouldTrace(__method, __config, null, null)) {
                    Log.TraceEnter(__method, __config, null, null);
                    __start = Stopwatch.GetTimestamp();
                }

                ProgramUpdate __rtn;
                try {
                    RaiseExceptionIfNecessary();
                    __rtn = ((ProgramUpdate)(this.results[0]));
                } catch (System.Exception __ex) {
                    var __exNames = new[] { "$exception" };
                    var __exValues = new object[] { __ex };
                    if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                        Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                    }
                    throw;
                }
                var __rtnNames = new string[] { null };
                var __rtnValues = new object[] { __rtn };
                if (Log.ShouldTrace(__method, __config, __rtnNames, __rtnValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __rtnNames, __rtnValues);
                }
                return __rtn;
            }
        }
        
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GetUpdateCompletedEventArgs));
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ModifyUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal ModifyUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            const string __method = ".ctor(Object[], Exception, Boolean, Object)";
            var __config = new[] { System.Tuple.Create("traceLevel", "2") };
            var __names = new[] { "results", "exception", "cancelled", "userState" };
            var __values = new object[] { results, exception, cancelled, userState };
            long __start = 0;
            if (Log.ShouldTrace(__method, __config, __names, __values)) {
                Log.TraceEnter(__method, __config, __names, __values);
                __start = Stopwatch.GetTimestamp();
            }

            try {
                this.results = results;
            } catch (System.Exception __ex) {
                var __exNames = new[] { "$exception" };
                var __exValues = new object[] { __ex };
                if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                }
                throw;
            }
            if (Log.ShouldTrace(__method, __config, null, null)) {
                Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        public string Result {
            get {
                const string __method = "get_Result()";
                var __config = new[] { System.Tuple.Create("traceLevel", "3") };
                long __start = 0;
                if (Log.ShouldTrace(__method, __config, null, null)) {
                    Log.TraceEnter(__method, __config, null, null);
                    __start = Stopwatch.GetTimestamp();
                }

                string __rtn;
                try {
                    RaiseExceptionIfNecessary();
                    __rtn = ((string)(this.results[0]));
                } catch (System.Exception __ex) {
                    var __exNames = new[] { "$exception" };
                    var __exValues = new object[] { __ex };
                    if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                        Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                    }
                    throw;
                }
                var __rtnNames = new string[] { null };
                var __rtnValues = new object[] { __rtn };
                if (Log.ShouldTrace(__method, __config, __rtnNames, __rtnValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __rtnNames, __rtnValues);
                }
                return __rtn;
            }
        }
        
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ModifyUpdateCompletedEventArgs));
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeleteUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal DeleteUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            const string __method = ".ctor(Object[], Exception, Boolean, Object)";
            var __config = new[] { System.Tuple.Create("traceLevel", "2") };
            var __names = new[] { "results", "exception", "cancelled", "userState" };
            var __values = new object[] { results, exception, cancelled, userState };
            long __start = 0;
            if (Log.ShouldTrace(__method, __config, __names, __values)) {
                Log.TraceEnter(__method, __config, __names, __values);
                __start = Stopwatch.GetTimestamp();
            }

            try {
                this.results = results;
            } catch (System.Exception __ex) {
                var __exNames = new[] { "$exception" };
                var __exValues = new object[] { __ex };
                if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                }
                throw;
            }
            if (Log.ShouldTrace(__method, __config, null, null)) {
                Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        public string Result {
            get {
                const string __method = "get_Result()";
                var __config = new[] { System.Tuple.Create("traceLevel", "3") };
                long __start = 0;
                if (Log.ShouldTrace(__method, __config, null, null)) {
                    Log.TraceEnter(__method, __config, null, null);
                    __start = Stopwatch.GetTimestamp();
                }

                string __rtn;
                try {
                    RaiseExceptionIfNecessary();
                    __rtn = ((string)(this.results[0]));
                } catch (System.Exception __ex) {
                    var __exNames = new[] { "$exception" };
                    var __exValues = new object[] { __ex };
                    if (Log.ShouldTrace(__method, __config, __exNames, __exValues)) {
                        Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __exNames, __exValues);
                    }
                    throw;
                }
                var __rtnNames = new string[] { null };
                var __rtnValues = new object[] { __rtn };
                if (Log.ShouldTrace(__method, __config, __rtnNames, __rtnValues)) {
                    Log.TraceLeave(__method, __config, __start, Stopwatch.GetTimestamp(), __rtnNames, __rtnValues);
                }
                return __rtn;
            }
        }
        
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DeleteUpdateCompletedEventArgs));
    }
}
