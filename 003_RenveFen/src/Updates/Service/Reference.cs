namespace RenveFen.Updates.Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class ProgramUpdate {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter md = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProgramUpdate));

        private VersionDetail versionInfoField;

        private UpdateDetail updateInfoField;

        private string[] updateFileField;

        public VersionDetail VersionInfo {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] mdTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mdS = default;
                if (md.ShouldTrace("get_VersionInfo()", mdTp, null, null)) {
                    md.TraceEnter("get_VersionInfo()", mdTp, null, null);
                    mdS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    var mdReturnVal = this.versionInfoField;

                    // Tracer [END]
                    if (md.ShouldTrace("get_VersionInfo()", mdTp, new string[] {
                        null}, new object[] {
                        mdReturnVal})) {
                        md.TraceLeave("get_VersionInfo()", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            mdReturnVal});
                    }

                    return mdReturnVal;
                } catch (System.Exception mdEx) {

                    // Tracer [EXC]
                    if (md.ShouldTrace("get_VersionInfo()", mdTp, new string[] {
                        "$exception"}, new object[] {
                        mdEx})) {
                        md.TraceLeave("get_VersionInfo()", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    mdEx});
                    }

                    throw;
                }
                // Tracer [END]
            }
            set {

                // Tracer [BEG]
                System.Tuple<string,string>[] mdTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mdS = default;
                if (md.ShouldTrace("set_VersionInfo(VersionDetail)", mdTp, new string[] {
                    "value"}, new object[] {
                    value})) {
                    md.TraceEnter("set_VersionInfo(VersionDetail)", mdTp, new string[] {
                        "value"}, new object[] {
                        value});
                    mdS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.versionInfoField = value;

                    // Tracer [END]
                    if (md.ShouldTrace("set_VersionInfo(VersionDetail)", mdTp, null, null)) {
                        md.TraceLeave("set_VersionInfo(VersionDetail)", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }

            } catch (System.Exception mdEx) {

                // Tracer [EXC]
                if (md.ShouldTrace("set_VersionInfo(VersionDetail)", mdTp, new string[] {
                    "$exception"}, new object[] {
                    mdEx})) {
                    md.TraceLeave("set_VersionInfo(VersionDetail)", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        mdEx});
                }

                throw;
            }
                // Tracer [END]
            }
        }
        
        public UpdateDetail UpdateInfo {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] mdTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mdS = default;
                if (md.ShouldTrace("get_UpdateInfo()", mdTp, null, null)) {
                    md.TraceEnter("get_UpdateInfo()", mdTp, null, null);
                    mdS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    var mdReturnVal = this.updateInfoField;

                    // Tracer [END]
                    if (md.ShouldTrace("get_UpdateInfo()", mdTp, new string[] {
                        null}, new object[] {
                        mdReturnVal})) {
                        md.TraceLeave("get_UpdateInfo()", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            mdReturnVal});
                    }

                    return mdReturnVal;
                } catch (System.Exception mdEx) {

                    // Tracer [EXC]
                    if (md.ShouldTrace("get_UpdateInfo()", mdTp, new string[] {
                        "$exception"}, new object[] {
                        mdEx})) {
                        md.TraceLeave("get_UpdateInfo()", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    mdEx});
                    }

                    throw;
                }
                // Tracer [END]
            }
            set {

                // Tracer [BEG]
                System.Tuple<string,string>[] mdTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mdS = default;
                if (md.ShouldTrace("set_UpdateInfo(UpdateDetail)", mdTp, new string[] {
                    "value"}, new object[] {
                    value})) {
                    md.TraceEnter("set_UpdateInfo(UpdateDetail)", mdTp, new string[] {
                        "value"}, new object[] {
                        value});
                    mdS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.updateInfoField = value;

                    // Tracer [END]
                    if (md.ShouldTrace("set_UpdateInfo(UpdateDetail)", mdTp, null, null)) {
                        md.TraceLeave("set_UpdateInfo(UpdateDetail)", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }

            } catch (System.Exception mdEx) {

                // Tracer [EXC]
                if (md.ShouldTrace("set_UpdateInfo(UpdateDetail)", mdTp, new string[] {
                    "$exception"}, new object[] {
                    mdEx})) {
                    md.TraceLeave("set_UpdateInfo(UpdateDetail)", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        mdEx});
                }

                throw;
            }
                // Tracer [END]
            }
        }
        
        public string[] UpdateFile {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] mdTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mdS = default;
                if (md.ShouldTrace("get_UpdateFile()", mdTp, null, null)) {
                    md.TraceEnter("get_UpdateFile()", mdTp, null, null);
                    mdS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    var mdReturnVal = this.updateFileField;

                    // Tracer [END]
                    if (md.ShouldTrace("get_UpdateFile()", mdTp, new string[] {
                        null}, new object[] {
                        mdReturnVal})) {
                        md.TraceLeave("get_UpdateFile()", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            mdReturnVal});
                    }

                    return mdReturnVal;
                } catch (System.Exception mdEx) {

                    // Tracer [EXC]
                    if (md.ShouldTrace("get_UpdateFile()", mdTp, new string[] {
                        "$exception"}, new object[] {
                        mdEx})) {
                        md.TraceLeave("get_UpdateFile()", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    mdEx});
                    }

                    throw;
                }
                // Tracer [END]
            }
            set {

                // Tracer [BEG]
                System.Tuple<string,string>[] mdTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mdS = default;
                if (md.ShouldTrace("set_UpdateFile(String[])", mdTp, new string[] {
                    "value"}, new object[] {
                    value})) {
                    md.TraceEnter("set_UpdateFile(String[])", mdTp, new string[] {
                        "value"}, new object[] {
                        value});
                    mdS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.updateFileField = value;

                    // Tracer [END]
                    if (md.ShouldTrace("set_UpdateFile(String[])", mdTp, null, null)) {
                        md.TraceLeave("set_UpdateFile(String[])", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }

            } catch (System.Exception mdEx) {

                // Tracer [EXC]
                if (md.ShouldTrace("set_UpdateFile(String[])", mdTp, new string[] {
                    "$exception"}, new object[] {
                    mdEx})) {
                    md.TraceLeave("set_UpdateFile(String[])", mdTp, mdS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        mdEx});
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
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter me = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GetLatestVersionCompletedEventArgs));

        private object[] results;
        
        internal GetLatestVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] meTp = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long meS = default;
            if (me.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", meTp, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                me.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", meTp, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                meS = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            
            try {
                    this.results = results;

                // Tracer [END]
                if (me.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", meTp, null, null)) {
                    me.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", meTp, meS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception meEx) {

                // Tracer [EXC]
                if (me.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", meTp, new string[] {
                    "$exception"}, new object[] {
                    meEx})) {
                    me.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", meTp, meS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        meEx});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public RenveFen.Updates.Service.ProgramUpdate Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] meTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long meS = default;
                if (me.ShouldTrace("get_Result()", meTp, null, null)) {
                    me.TraceEnter("get_Result()", meTp, null, null);
                    meS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                        this.RaiseExceptionIfNecessary();
                        var meReturnVal = ((RenveFen.Updates.Service.ProgramUpdate)(this.results[0]));

                    // Tracer [END]
                    if (me.ShouldTrace("get_Result()", meTp, new string[] {
                        null}, new object[] {
                        meReturnVal})) {
                        me.TraceLeave("get_Result()", meTp, meS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            meReturnVal});
                    }

                    return meReturnVal;
            } catch (System.Exception meEx) {

                // Tracer [EXC]
                if (me.ShouldTrace("get_Result()", meTp, new string[] {
                    "$exception"}, new object[] {
                    meEx})) {
                    me.TraceLeave("get_Result()", meTp, meS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    meEx});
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
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter mf = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GetVersionListCompletedEventArgs));

        private object[] results;
        
        internal GetVersionListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] mfTp = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long mfS = default;
            if (mf.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mfTp, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                mf.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", mfTp, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                mfS = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            
            try {
                    this.results = results;

                // Tracer [END]
                if (mf.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mfTp, null, null)) {
                    mf.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", mfTp, mfS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception mfEx) {

                // Tracer [EXC]
                if (mf.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mfTp, new string[] {
                    "$exception"}, new object[] {
                    mfEx})) {
                    mf.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", mfTp, mfS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        mfEx});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public RenveFen.Updates.Service.VersionDetail[] Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] mfTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mfS = default;
                if (mf.ShouldTrace("get_Result()", mfTp, null, null)) {
                    mf.TraceEnter("get_Result()", mfTp, null, null);
                    mfS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                        this.RaiseExceptionIfNecessary();
                        var mfReturnVal = ((RenveFen.Updates.Service.VersionDetail[])(this.results[0]));

                    // Tracer [END]
                    if (mf.ShouldTrace("get_Result()", mfTp, new string[] {
                        null}, new object[] {
                        mfReturnVal})) {
                        mf.TraceLeave("get_Result()", mfTp, mfS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            mfReturnVal});
                    }

                    return mfReturnVal;
            } catch (System.Exception mfEx) {

                // Tracer [EXC]
                if (mf.ShouldTrace("get_Result()", mfTp, new string[] {
                    "$exception"}, new object[] {
                    mfEx})) {
                    mf.TraceLeave("get_Result()", mfTp, mfS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    mfEx});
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
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter mg = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(AddVersionCompletedEventArgs));

        private object[] results;
        
        internal AddVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] mgTp = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long mgS = default;
            if (mg.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mgTp, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                mg.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", mgTp, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                mgS = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {

                this.results = results;

                // Tracer [END]
                if (mg.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mgTp, null, null)) {
                    mg.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", mgTp, mgS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception mgEx) {

                // Tracer [EXC]
                if (mg.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mgTp, new string[] {
                    "$exception"}, new object[] {
                    mgEx})) {
                    mg.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", mgTp, mgS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        mgEx});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public string Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] mgTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mgS = default;
                if (mg.ShouldTrace("get_Result()", mgTp, null, null)) {
                    mg.TraceEnter("get_Result()", mgTp, null, null);
                    mgS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.RaiseExceptionIfNecessary();
                    var mgReturnVal = ((string)(this.results[0]));

                    // Tracer [END]
                    if (mg.ShouldTrace("get_Result()", mgTp, new string[] {
                        null}, new object[] {
                        mgReturnVal})) {
                        mg.TraceLeave("get_Result()", mgTp, mgS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            mgReturnVal});
                    }

                    return mgReturnVal;
            } catch (System.Exception mgEx) {

                // Tracer [EXC]
                if (mg.ShouldTrace("get_Result()", mgTp, new string[] {
                    "$exception"}, new object[] {
                    mgEx})) {
                    mg.TraceLeave("get_Result()", mgTp, mgS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    mgEx});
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
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter mh = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ModifyVersionCompletedEventArgs));

        private object[] results;
        
        internal ModifyVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {

            // Tracer [BEG]
            System.Tuple<string,string>[] mhTp = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long mhS = default;
            if (mh.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mhTp, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                mh.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", mhTp, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                mhS = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {

                this.results = results;

                // Tracer [END]
                if (mh.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mhTp, null, null)) {
                    mh.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", mhTp, mhS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception mhEx) {

                // Tracer [EXC]
                if (mh.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", mhTp, new string[] {
                    "$exception"}, new object[] {
                    mhEx})) {
                    mh.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", mhTp, mhS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        mhEx});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public string Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] mhTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long mhS = default;
                if (mh.ShouldTrace("get_Result()", mhTp, null, null)) {
                    mh.TraceEnter("get_Result()", mhTp, null, null);
                    mhS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                    this.RaiseExceptionIfNecessary();
                    var mhReturnVal = ((string)(this.results[0]));

                    // Tracer [END]
                    if (mh.ShouldTrace("get_Result()", mhTp, new string[] {
                        null}, new object[] {
                        mhReturnVal})) {
                        mh.TraceLeave("get_Result()", mhTp, mhS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            mhReturnVal});
                    }

                    return mhReturnVal;
            } catch (System.Exception mhEx) {

                // Tracer [EXC]
                if (mh.ShouldTrace("get_Result()", mhTp, new string[] {
                    "$exception"}, new object[] {
                    mhEx})) {
                    mh.TraceLeave("get_Result()", mhTp, mhS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    mhEx});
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
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter mi = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DeleteVersionCompletedEventArgs));

        private object[] results;
        
        internal DeleteVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            
            // Tracer [BEG]
            System.Tuple<string,string>[] miTp = new System.Tuple<string,string>[] {
                System.Tuple.Create("traceLevel", "2")};
            long miS = default;
            if (mi.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", miTp, new string[] {
                "results",
                "exception",
                "cancelled",
                "userState"}, new object[] {
                results,
                exception,
                cancelled,
                userState})) {
                mi.TraceEnter(".ctor(Object[], Exception, Boolean, Object)", miTp, new string[] {
                    "results",
                    "exception",
                    "cancelled",
                    "userState"}, new object[] {
                    results,
                    exception,
                    cancelled,
                    userState});
                miS = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            
            try {
                    this.results = results;

                // Tracer [END]
                if (mi.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", miTp, null, null)) {
                    mi.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", miTp, miS, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            } catch (System.Exception miEx) {

                // Tracer [EXC]
                if (mi.ShouldTrace(".ctor(Object[], Exception, Boolean, Object)", miTp, new string[] {
                    "$exception"}, new object[] {
                    miEx})) {
                    mi.TraceLeave(".ctor(Object[], Exception, Boolean, Object)", miTp, miS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                        "$exception"}, new object[] {
                        miEx});
                }

                throw;
            }
            // Tracer [END]
        }
        
        public string Result {
            get {

                // Tracer [BEG]
                System.Tuple<string,string>[] miTp = new System.Tuple<string,string>[] {
                    System.Tuple.Create("traceLevel", "3")};
                long miS = default;
                if (mi.ShouldTrace("get_Result()", miTp, null, null)) {
                    mi.TraceEnter("get_Result()", miTp, null, null);
                    miS = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {

                        this.RaiseExceptionIfNecessary();
                        var miReturnVal = ((string)(this.results[0]));

                    // Tracer [END]
                    if (mi.ShouldTrace("get_Result()", miTp, new string[] {
                        null}, new object[] {
                        miReturnVal})) {
                        mi.TraceLeave("get_Result()", miTp, miS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                            null}, new object[] {
                            miReturnVal});
                    }

                    return miReturnVal;
            } catch (System.Exception miEx) {

                // Tracer [EXC]
                if (mi.ShouldTrace("get_Result()", miTp, new string[] {
                    "$exception"}, new object[] {
                    miEx})) {
                    mi.TraceLeave("get_Result()", miTp, miS, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] {
                    "$exception"}, new object[] {
                    miEx});
                }

                throw;
            }
                // Tracer [END]
            }
        }
    }
}
