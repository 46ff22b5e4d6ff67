using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;

namespace RenveFen.Tests.Logic
{
    public class AdminJobTests
    {
        // Job 32 (additional-data schemas, Manager/AddOrUpdateHiddenReferenceCodeValue): a schema saved under a new
        // code is stored as one hidden code of type 1; saving again replaces its value in the same row, and
        // Manager/GetReferenceCodeValue gives the editor back the latest value as sent, other codes untouched.
        [Fact]
        public async Task SchemaIsStoredAsOneHiddenCodeAndReadBackAsSaved()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceCode.Add(new ReferenceCode { ReferenceCodeID = 1, ReferenceTypeID = 4, Code = "UserJsonSchemaData", Value = "{\"FormTitle\":\"Users\"}" });

            await ManagerLogic.AddOrUpdateHiddenReferenceCodeValue(db, "AccountJsonSchemaData", "{\"FormTitle\":\"Account Data\"}");
            await ManagerLogic.AddOrUpdateHiddenReferenceCodeValue(db, "AccountJsonSchemaData", "{\"FormTitle\":\"Accounts\"}");

            var stored = db.ReferenceCode.Single(x => x.Code == "AccountJsonSchemaData");
            Assert.Equal((true, 1), (stored.IsHidden, stored.ReferenceTypeID));
            Assert.Equal("{\"FormTitle\":\"Accounts\"}", await ManagerLogic.GetReferenceCodeValue(db, "AccountJsonSchemaData"));
            Assert.Equal("{\"FormTitle\":\"Users\"}", await ManagerLogic.GetReferenceCodeValue(db, "UserJsonSchemaData"));
        }
    }
}
