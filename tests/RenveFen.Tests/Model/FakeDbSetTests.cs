using System;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Xunit;

namespace RenveFen.Tests.Model
{
    public class FakeDbSetTests
    {
        // The in-memory context the server logic is tested on: Find by key (with key type conversion) and async queries.
        [Fact]
        public async Task FindsByKeyAndAnswersAsyncQueries()
        {
            var settings = new FakeRenveFenDbContext().SystemAdminWebServiceSettings;
            settings.Add(new SystemAdminWebServiceSettings { ID = 1, URL = "http://a" });
            settings.Add(new SystemAdminWebServiceSettings { ID = 2, URL = "http://b" });

            Assert.Equal("http://b", settings.Find(2L).URL);
            Assert.Null(settings.Find(3));
            Assert.Throws<ArgumentException>(() => settings.Find(1, 2));
            Assert.Equal("http://a", (await settings.FirstAsync(x => x.URL.EndsWith("a"))).URL);
            Assert.Equal(2, await settings.CountAsync());
        }
    }
}
