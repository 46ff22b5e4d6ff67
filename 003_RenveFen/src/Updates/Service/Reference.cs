namespace RenveFen.Updates.Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class ProgramUpdate {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ProgramUpdateTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProgramUpdate));

        private VersionDetail versionInfoField;

        private UpdateDetail updateInfoField;

        private string[] updateFileField;

        public VersionDetail VersionInfo {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_VersionInfo()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_VersionInfo()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    var returnValue = this.versionInfoField;

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_VersionInfo()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_VersionInfo()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
                } catch (System.Exception exception) {

                    // Tracer [EXC]
                    if (ProgramUpdateTracer.ShouldTrace("get_VersionInfo()", traceParams, new string[] {
                        "$exception"}, new object[] {
                        exception})) {
                        ProgramUpdateTracer.TraceLeave("get_VersionInfo()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                    }

                    throw;
                }
                // Tracer [END]
            }
            set {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("set_VersionInfo(VersionDetail)", traceParams, new string[] {
                    "value"}, new object[] {
                    value})) {
                    ProgramUpdateTracer.TraceEnter("set_VersionInfo(VersionDetail)", traceParams, new string[] {
                        "value"}, new object[] {
                        value});
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.versionInfoField = value;

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("set_VersionInfo(VersionDetail)", traceParams, null, null)) {
                        ProgramUpdateTracer.TraceLeave("set_VersionInfo(VersionDetail)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }

            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("set_VersionInfo(VersionDetail)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("set_VersionInfo(VersionDetail)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
        
        public UpdateDetail UpdateInfo {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_UpdateInfo()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_UpdateInfo()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    var returnValue = this.updateInfoField;

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_UpdateInfo()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_UpdateInfo()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
                } catch (System.Exception exception) {

                    // Tracer [EXC]
                    if (ProgramUpdateTracer.ShouldTrace("get_UpdateInfo()", traceParams, new string[] {
                        "$exception"}, new object[] {
                        exception})) {
                        ProgramUpdateTracer.TraceLeave("get_UpdateInfo()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                    }

                    throw;
                }
                // Tracer [END]
            }
            set {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("set_UpdateInfo(UpdateDetail)", traceParams, new string[] {
                    "value"}, new object[] {
                    value})) {
                    ProgramUpdateTracer.TraceEnter("set_UpdateInfo(UpdateDetail)", traceParams, new string[] {
                        "value"}, new object[] {
                        value});
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.updateInfoField = value;

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("set_UpdateInfo(UpdateDetail)", traceParams, null, null)) {
                        ProgramUpdateTracer.TraceLeave("set_UpdateInfo(UpdateDetail)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }

            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("set_UpdateInfo(UpdateDetail)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("set_UpdateInfo(UpdateDetail)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
        
        public string[] UpdateFile {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_UpdateFile()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_UpdateFile()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    var returnValue = this.updateFileField;

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_UpdateFile()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_UpdateFile()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
                } catch (System.Exception exception) {

                    // Tracer [EXC]
                    if (ProgramUpdateTracer.ShouldTrace("get_UpdateFile()", traceParams, new string[] {
                        "$exception"}, new object[] {
                        exception})) {
                        ProgramUpdateTracer.TraceLeave("get_UpdateFile()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                    }

                    throw;
                }
                // Tracer [END]
            }
            set {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("set_UpdateFile(String[])", traceParams, new string[] {
                    "value"}, new object[] {
                    value})) {
                    ProgramUpdateTracer.TraceEnter("set_UpdateFile(String[])", traceParams, new string[] {
                        "value"}, new object[] {
                        value});
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.updateFileField = value;

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("set_UpdateFile(String[])", traceParams, null, null)) {
                        ProgramUpdateTracer.TraceLeave("set_UpdateFile(String[])", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }

            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("set_UpdateFile(String[])", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("set_UpdateFile(String[])", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetLatestVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ProgramUpdateTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GetLatestVersionCompletedEventArgs));

        private object[] results;
        
        internal GetLatestVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long traceStartTime = default;
            if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                ProgramUpdateTracer.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            
            try {
                    this.results = results;

                // Tracer [END]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public RenveFen.Updates.Service.ProgramUpdate Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_Result()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                        this.RaiseExceptionIfNecessary();
                        var returnValue = ((RenveFen.Updates.Service.ProgramUpdate)(this.results[0]));

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetVersionListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ProgramUpdateTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GetVersionListCompletedEventArgs));

        private object[] results;
        
        internal GetVersionListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long traceStartTime = default;
            if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                ProgramUpdateTracer.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            
            try {
                    this.results = results;

                // Tracer [END]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public RenveFen.Updates.Service.VersionDetail[] Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_Result()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                        this.RaiseExceptionIfNecessary();
                        var returnValue = ((RenveFen.Updates.Service.VersionDetail[])(this.results[0]));

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AddVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ProgramUpdateTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(AddVersionCompletedEventArgs));

        private object[] results;
        
        internal AddVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long traceStartTime = default;
            if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                ProgramUpdateTracer.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {

                this.results = results;

                // Tracer [END]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public string Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_Result()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.RaiseExceptionIfNecessary();
                    var returnValue = ((string)(this.results[0]));

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ModifyVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ProgramUpdateTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ModifyVersionCompletedEventArgs));

        private object[] results;
        
        internal ModifyVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {

            // Tracer [BEG]
            System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long traceStartTime = default;
            if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                ProgramUpdateTracer.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {

                this.results = results;

                // Tracer [END]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public string Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_Result()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.RaiseExceptionIfNecessary();
                    var returnValue = ((string)(this.results[0]));

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeleteVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ProgramUpdateTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DeleteVersionCompletedEventArgs));

        private object[] results;
        
        internal DeleteVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long traceStartTime = default;
            if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                ProgramUpdateTracer.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            
            try {
                    this.results = results;

                // Tracer [END]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        exception});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public string Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] traceParams = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long traceStartTime = default;
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, null, null)) {
                    ProgramUpdateTracer.TraceEnter("get_Result()", traceParams, null, null);
                    traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                        this.RaiseExceptionIfNecessary();
                        var returnValue = ((string)(this.results[0]));

                    // Tracer [END]
                    if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                        null}, new object[] {
                        returnValue})) {
                        ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            returnValue});
                    }

                    return returnValue;
            } catch (System.Exception exception) {

                // Tracer [EXC]
                if (ProgramUpdateTracer.ShouldTrace("get_Result()", traceParams, new string[] {
                    "$exception"}, new object[] {
                    exception})) {
                    ProgramUpdateTracer.TraceLeave("get_Result()", traceParams, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    exception});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }
}
