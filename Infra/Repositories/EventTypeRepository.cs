namespace Infra.Repositories
{
    using Infra.Context;
    using Domain.Interfaces;
    using Domain.Classes;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Stores and reads the WMS event types; there is no company scoping here. Reads are untracked.
    /// </summary>
    public class EventTypeRepository : IEventTypeRepository
    {
        protected readonly ModelContext _context;

        public EventTypeRepository(ModelContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Adds the event type with its translations, entities and parameters (and theirs).
        /// </summary>
        public async Task<EventType> Add(EventType eventType)
        {
            _context.EventType.Add(eventType);
            await _context.SaveChangesAsync();
            return eventType;
        }

        /// <summary>
        /// Lists every event type with its entities and parameters. Name is replaced by the
        /// translation whose initials the language's initials start with ("en" or "en-US" for
        /// "en-US"); without one the stored name stays.
        /// </summary>
        public async Task<IEnumerable<EventType>> SelectAll(int languageId)
        {
            var language = await _context.Language.AsNoTracking().FirstOrDefaultAsync(c => c.Id == languageId);
            var eventTypes = await _context.EventType.Include(c => c.TranslatedName).Include(c => c.Entities).Include(c => c.Parameters).AsNoTracking().ToListAsync();
            foreach (var eventType in eventTypes)
            {
                var translation = eventType.TranslatedName?.FirstOrDefault(t => language?.Initials != null && language.Initials.StartsWith(t.Initials, StringComparison.OrdinalIgnoreCase));
                if (translation != null)
                    eventType.Name = translation.Name;
            }
            return eventTypes;
        }

        public async Task<EventType> SelectForId(int id)
        {
            return await _context.EventType.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
        }
    }
}
