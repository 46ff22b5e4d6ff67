namespace RenveFen.Logic.Reporting
{
    using RenveFen.Logic.Reporting;

    /// <summary>
    /// A list of <see cref="Section"/>s.
    /// </summary>
    public class SectionList : Reporting.Base.KeyedObject<Section>
    {
        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="SectionList"/> class.
        /// </summary>
        public SectionList()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SectionList"/> class.
        /// </summary>
        /// <param name="code">The code of the new list.</param>
        /// <param name="name">The name of the new list.</param>
        /// <param name="metaData">The meta data of the new list.</param>
        public SectionList(string code, string name, params object[] metaData)
            : base(code, name, metaData) { }

        #endregion
    }
}
