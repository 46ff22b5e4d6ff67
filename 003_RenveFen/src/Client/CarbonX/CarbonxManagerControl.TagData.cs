using System;
using DevExpress.XtraTreeList.Nodes;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl
    {
        // The tracer the CarbonxManagerControl.ActivityDevicePeriodEditors.cs members write to (Proc.TraceIn / Proc.TraceOut); no part declared it.
        // It is the class's one tracer, CarbonxManagerControlTracer (set by the static constructor, CarbonxManagerControl.DataCallsAndTagTypes.cs).
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Proc => CarbonxManagerControlTracer;

        /// <summary>
        /// Returns the node's tag as T. Without searchParents, a tag of another type throws
        /// ArgumentException instead of returning null; with it, parents are searched and null
        /// comes back at the root.
        /// (Moved here from the older copy of this class, 003_RenveFen/src/CarbonX/CarbonxManagerControl.TagDataAndRibbon.cs.)
        /// </summary>
        private static T GetTagData<T>(TreeListNode treeListNode, bool searchParents = false) where T : class
        {
            while(true)
            {
                var result = treeListNode.Tag as T;

                if (result != null)
                {
                    return result;
                }

                if (!searchParents)
                {
                    break;
                }
                else
                {
                    if (treeListNode.ParentNode == null)
                    {
                        return default(T);
                    }
                    else
                    {
                        treeListNode = treeListNode.ParentNode;
                    }
                }
            }

            throw new ArgumentException("Tag is wrong data type.");
        }

        /// <summary>
        /// The non-throwing form of GetTagData: data is the node's tag as T (or, with searchParents,
        /// the nearest ancestor's), and the result says whether one was found. Only with
        /// throwExceptionIfMissing does a missing tag throw, as GetTagData does.
        /// </summary>
        private static bool TryGetTagData<T>(TreeListNode treeListNode, out T data, bool searchParents = false, bool throwExceptionIfMissing = false) where T : class
        {
            data = searchParents ? GetTagData<T>(treeListNode, true) : treeListNode.Tag as T;

            if (data == null && throwExceptionIfMissing)
            {
                throw new ArgumentException("Tag is wrong data type.");
            }

            return data != null;
        }
    }
}
