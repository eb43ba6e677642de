/*
 * Maps LogNotifications, which records a success flag and trigger time for one Notifications
 * entry. It also holds Emails and ReturningMessages collections linked by convention foreign keys.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class LogNotificationsMapping : IEntityTypeConfiguration<LogNotifications>
    {
        public void Configure(EntityTypeBuilder<LogNotifications> builder)
        {
            builder.HasKey(c => c.Id);
            builder.Property(c => c.Sucess);
            builder.Property(c=>c.TriggeringDatetime);
            
            builder.HasOne(c => c.Notifications);
            builder.HasMany(c=>c.Emails);
            builder.HasMany(c=>c.ReturningMessages);
        }
    }
}
