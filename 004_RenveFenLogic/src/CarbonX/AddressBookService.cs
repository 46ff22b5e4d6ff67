/*
 * Provides generic editing of address book entries, mapping between AddressBookDto and the
 * AddressBook entity; its only specific logic is choosing the AddressBook set of the database
 * context as the target.
 */
using AutoMapper;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog.Adapters;
using entity = RenveFen.Framework.Model.Entities.AddressBook;

namespace RenveFen.Logic.CarbonX
{
    public class AddressBookService : InternalGenericEditorService<AddressBookDto, entity>
    {
        private static LoggerAdapter _L = LogManagerAdapter.GetLogger(typeof(AddressBookService));

        public AddressBookService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
        {
        }

        protected override System.Data.Entity.DbSet<entity> GetTargetSet()
        {
            return DbContext.AddressBook;
        }
    }
}
