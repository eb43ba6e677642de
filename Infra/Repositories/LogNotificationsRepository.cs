/*
 * Reads and writes notification log entries with their reply messages and recipient emails.
 * Queries scope logs to a company or a notification through the Notifications navigation and
 * return untracked graphs. Add inserts a log together with its child rows, while Update saves only
 * the log's own columns.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;

public class LogNotificationsRepository : ILogNotificationsRepository
{
    protected readonly ModelContext _context;

    public LogNotificationsRepository(ModelContext context)
    {
        _context = context;
    }

    public async Task<List<LogNotifications>> SelectAll()
    {
        return await _context.LogNotifications
            .Include(c => c.ReturningMessages)
            .Include(c=> c.Emails)
            .Include(c => c.Notifications)
            .AsNoTracking()
            .ToListAsync();
    }
    
    public async Task<List<LogNotifications>> SelectAll(int idCompany)
    {
        // The company filter goes through Notifications.Company, so a log with no notification
        // matches no company.
        return await _context.LogNotifications
            .Where(c => c.Notifications.Company.Id == idCompany)
            .Include(c => c.ReturningMessages)
            .Include(c=> c.Emails)
            .Include(c => c.Notifications)
            .AsNoTracking()
            .ToListAsync();
    }
    
    public async Task<List<LogNotifications>> SelectByNotifications(int idNotification)
    {
        // Unlike the other queries, Notifications is not included here.
        return await _context.LogNotifications
            .Where(c => c.Notifications.Id == idNotification)
            .Include(c => c.ReturningMessages)
            .Include(c=> c.Emails)
            .AsNoTracking()
            .ToListAsync();
    }

    public async Task<LogNotifications> SelectBy(int idCompany,int id)
    {
        // Requiring both ids means an id belonging to another company yields null rather than that
        // log.
        return await _context.LogNotifications
            .Where(c => c.Notifications.Company.Id == idCompany && c.Id == id)
            .Include(c => c.ReturningMessages)
            .Include(c=> c.Emails)
            .Include(c => c.Notifications)
            .AsNoTracking()
            .FirstOrDefaultAsync();
    }
    
    public async Task<LogNotifications> Add(LogNotifications logNotifications)
    {
        foreach (var notificationsAddresseeEmails in logNotifications.Emails)
        {
            // Zeroing the key makes the database assign a new one, so each email is inserted as a
            // new row even if it carried an existing Id. Emails must not be null, while
            // ReturningMessages may be.
            notificationsAddresseeEmails.Id = 0;
            _context.Entry(notificationsAddresseeEmails).State = EntityState.Added;
        }
        logNotifications.ReturningMessages?.ForEach(item => _context.Entry(item).State = EntityState.Added);
        // Setting State on one entry affects only that entity, which is why every child is marked
        // Added explicitly.
        _context.Entry(logNotifications).State = EntityState.Added;
        
        await _context.SaveChangesAsync();
        return logNotifications;
    }
    
    public async Task<LogNotifications> Update(LogNotifications logNotifications)
    {
        // Only the log entry is marked, so changes to its Emails or ReturningMessages are not
        // saved here.
        _context.Entry(logNotifications).State = EntityState.Modified;

        await _context.SaveChangesAsync();
        return logNotifications;
    }
}
