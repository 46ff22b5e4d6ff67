using System;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class CalculationStateTests
    {
        // Review/approval workflow (CTC, Prov, TR): a calculation may only move to a later stage.
        [Fact]
        public void CalculationStateMovesOnlyForward()
        {
            Assert.Equal(1, LogLogic.CheckState("Reviewed", "Review Requested"));
            Assert.Equal(-1, LogLogic.CheckState("Review Requested", "Approved"));
            Assert.Equal(0, LogLogic.CheckState("Needs Adjustments", "New", false));
            Assert.Throws<InvalidOperationException>(() => LogLogic.CheckState("Approved", "Approved"));
            Assert.Throws<ArgumentException>(() => LogLogic.CheckState("Done", "New", false));
        }
    }
}
