/*
 * Builds a fixed snapshot of calculation types, states and templates, plus two derived lookups.
 * The constructor copies each input sequence into a list, then finds the ID of the type coded
 * "CTC" and gathers the IDs of states named "New" or "Needs Adjustments". Nothing changes after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using Template = RenveFen.Framework.Model.Entities.Template;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class CalculationReferenceData
    {
        private static readonly LoggerAdapter s_logger =
            LogManagerAdapter.GetLogger(typeof (CalculationReferenceData));

        private readonly string[] _activeCalculationStatesByName;

        public CalculationReferenceData
            (
            IEnumerable<CalculationType> calculationTypes,
            IEnumerable<CalculationState> calculationStates,
            IEnumerable<Template> templates
            )
        {
            // The names are matched by exact, case-sensitive string equality.
            _activeCalculationStatesByName = new[] {"New", "Needs Adjustments"};

            // ToList enumerates each input once, so later reads do not re-run a lazy source query.
            CalculationStates = calculationStates.ToList();
            CalculationTypes = calculationTypes.ToList();
            DefaultTemplates = templates.ToList();

            // Single throws InvalidOperationException when no type, or more than one, has code
            // "CTC".
            CTCCalculationTypeId =
                CalculationTypes.Single(x => x.Code == "CTC")
                    .CalculationTypeID;

            // For example, states New(1), Closed(2) and Needs Adjustments(3) give [1, 3]; if no
            // name matches, the list is empty.
            ActiveCalculationStateIds =
                CalculationStates
                    .Where(x => _activeCalculationStatesByName.Contains(x.StateName))
                    .Select(x => x.CalculationStateID)
                    .ToList();
        }

        public int CTCCalculationTypeId { get; }
        public IReadOnlyCollection<int> ActiveCalculationStateIds { get; }
        public IReadOnlyCollection<Template> DefaultTemplates { get; }
        public IReadOnlyCollection<CalculationState> CalculationStates { get; }
        public IReadOnlyCollection<CalculationType> CalculationTypes { get; }

        /// <summary>
        /// Applies the same name test that the constructor uses to filter states.
        /// </summary>
        private bool IsActiveCalculationState(CalculationState x)
        {
            return _activeCalculationStatesByName.Contains(x.StateName);
        }
    }
}
