/*
 * Binds the generic editor service to contacts: ContactDto is the mapped form, Contact is the
 * entity, and GetTargetSet supplies the database set the base class works on.
 */
using AutoMapper;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity;

namespace RenveFen.Logic.CarbonX
{
    public class ContactsService : InternalGenericEditorService<ContactDto, Contact>
    {
        public ContactsService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
        {
        }

        protected override DbSet<Contact> GetTargetSet()
        {
            return DbContext.Contact;
        }
    }
}
