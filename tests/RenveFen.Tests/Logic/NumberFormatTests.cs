using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class NumberFormatTests
    {
        // The calculation screens' number format follows the "System Defaults / Decimal Places" reference code;
        // negatives show in parentheses and a negative place count is taken as none.
        [Fact]
        public async Task NumberFormatFollowsTheSystemDecimalPlaces()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceType.Add(new ReferenceType { ReferenceTypeID = 4, Code = "System Defaults" });
            db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = "Decimal Places", Value = "2" });

            Assert.Equal(2, await GlobalLogic.GetDecimalPlaces(db));
            Assert.Equal("#,0.00 ;(#,0.00)", await GlobalLogic.CreateNumberFormat(db));
            Assert.Equal("#,0. ;(#,0.)", GlobalLogic.CreateGeneralNumberFormat(-1));
        }
    }
}
