using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;

namespace RenveFen.Tests.Logic
{
    public class SaveJobTests
    {
        // A screen's own lock (not once-off), already held as the open screen holds it: releasing it saves nothing.
        internal static async Task<LockInfo> HeldScreenLock(FakeRenveFenDbContext db, string type)
        {
            var li = RouteJobTests.Editor(type);
            li.OnceOff = false;
            await AccessLogic.GetLockOrFail(db, li);
            return li;
        }

        // Counts the saves that find the change made (renewing the lock saves too, before the route's writes).
        internal static Func<int> SavesOnceChanged(FakeRenveFenDbContext db, Func<bool> changed)
        {
            int saves = 0;
            void Watch() => db.AddPostSaveAction(() => { if (changed()) saves++; Watch(); });
            Watch();
            return () => saves;
        }

        // Template/DeleteAllCalculationTemplates from the calculation template manager: the company's templates
        // are removed and the removal is saved by the route itself.
        [Fact]
        public async Task DeletingAllCalculationTemplatesUnderTheScreenLockIsSaved()
        {
            var db = new FakeRenveFenDbContext();
            db.CalculationTemplate.Add(new CalculationTemplate { CalculationTemplateID = 1, CompanyID = 2 });
            var li = await HeldScreenLock(db, "Company");
            var saves = SavesOnceChanged(db, () => !db.CalculationTemplate.Any());

            await TemplateLogic.DeleteAllCalculationTemplates(db, 2, li);

            Assert.Empty(db.CalculationTemplate);
            Assert.True(saves() > 0);
        }
    }
}
