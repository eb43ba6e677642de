/*
 * Stores and looks up e-mail layouts. Unlike dashboards and data sources, these are not scoped to
 * a company. Each read is untracked and returns the first match, or null.
 */
using Dapper;
using Devart.Data.Oracle;
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Infra.Repositories
{
    public class EmailLayoutRepository : IEmailLayoutRepository
    {
        protected readonly ModelContext _context;

        public EmailLayoutRepository(ModelContext context)
        {
            _context = context;
        }

        public async Task<EmailLayout> Add(EmailLayout emailLayout)
        {
            _context.Entry(emailLayout).State = EntityState.Added;
            await _context.SaveChangesAsync();
            return emailLayout;
        }

        public EmailLayout SelectBy(int id)
        {
            return _context.EmailLayout.AsNoTracking().Where(
                    c => c.Id == id
                ).FirstOrDefault();
        }

        public async Task<IEnumerable<EmailLayout>> SelectAll()
        {
            return await _context.EmailLayout.AsNoTracking()
                            .ToListAsync();
        }

        /// <summary>
        /// All three values must match exactly; the language is matched by its Initials through the
        /// Language navigation. No order is applied, so with duplicate rows, which one is returned
        /// is not defined.
        /// </summary>
        public EmailLayout SelectByTypeAndEvent(string triggerType, string eventType, string language)
        {
            return _context.EmailLayout.AsNoTracking().Where(
                    c => c.TriggerType == triggerType &&
                         c.EventType == eventType &&
                         c.Language.Initials == language
                ).FirstOrDefault();
        }

        /// <summary>
        /// Matches by trigger and language Id but ignores event type. When a trigger has layouts
        /// for several events, which one comes back is not defined.
        /// </summary>
        public EmailLayout SelectBy(string triggerType, int idLanguage)
        {
            return _context.EmailLayout.AsNoTracking().Where(
                    c => c.TriggerType == triggerType &&
                         c.Language.Id == idLanguage
                ).FirstOrDefault();
        }
    }
}
