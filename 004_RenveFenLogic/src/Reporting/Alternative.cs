/*
 * Models one alternative of a report as an ordered collection of sections tied back to its owning
 * Report. Sections are kept in a SectionList and looked up by code. Every add path ends in
 * SetSection(int, Section), which places the section at an index and then hands it this
 * alternative through SetParent. The append overloads use the current section count as the index,
 * and the code-and-name overloads build the Section with this alternative as its owner before
 * storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Logic.Reporting
{
    public class Alternative : Base.CodedReportObject
    {
        // =========================================================================
        // =====                          PROPERTIES                           =====
        // =========================================================================

        public Report Parent { get { return _Parent; } }
        public IEnumerable<Section> Sections { get { return _Sections; } }

        // =========================================================================
        // =====                           CTORS                               =====
        // =========================================================================

        protected Alternative() { _Sections = new SectionList(); }

        public Alternative(Report parent, string code, string name, params object[] metaData)
            : base(code, name, metaData) {
            _Sections = new SectionList();
            // A null parent is rejected with ArgumentNullException, so an alternative built
            // through this constructor always carries a Report.
            _Parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }
        private readonly Report _Parent;

        // =====================================================================
        // ==========                     SECTIONS                    ==========
        // =====================================================================

        public Section GetSection(string code) { return _Sections[code]; }
        /// <summary>
        /// Appends by passing the current count as the index: with two sections already stored, the
        /// new one goes to index 2.
        /// </summary>
        public Section AddSection(string code, string name, params object[] metaData) { return SetSection(_Sections.Count, code, name, metaData); }
        public void AddSection(Section section) { SetSection(_Sections.Count, section); }
        public Section SetSection(int index, string code, string name, params object[] metaData)
        {
            var section = new Section(this, code, name, metaData);
            SetSection(index, section);
            return section;
        }
        /// <summary>
        /// The section is stored first and then given this alternative through SetParent, so a
        /// Section passed in directly gets the same owner link as one created by the code-and-name
        /// overload.
        /// </summary>
        public void SetSection(int index, Section section) { _Sections.Set(index, section); section.SetParent(this); }

        // =========================================================================
        // =====                           ATTRIBUTES                          =====
        // =========================================================================

        private readonly SectionList _Sections;

        // =====================================================================
        // =====                           LOGGER                        =======
        // =====================================================================

        private static readonly Tracer.Serilog.Adapters.LoggerAdapter logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(Alternative));
    }
}
