/*
 * Maps notifications for EF Core. Name, Description, AttachmentFileExtension and TemplateId get
 * length caps, and Name, TriggerType and Status are NOT NULL. The schedule fields take convention
 * defaults. Single references such as the authors, company, query, event type and language get
 * convention-inferred foreign keys, while each collection places its foreign key on the related
 * rows.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class NotificationsMapping : IEntityTypeConfiguration<Notifications>
{
    public void Configure(EntityTypeBuilder<Notifications> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Name)
            .HasMaxLength(100)
            .IsRequired();

        builder.Property(c => c.Description)
            .HasMaxLength(500);

        builder.HasOne(c => c.CreationAuthorUser);

        builder.HasOne(c => c.LastUpdateAuthorUser);

        builder.Property(c => c.TriggerType)
            .IsRequired();

        builder.Property(c => c.Status)
            .IsRequired();

        builder.Property(c => c.AttachmentFileExtension)
            .HasMaxLength(20);

        builder.Property(c => c.Status);

        // Property calls with no options keep EF Core conventions: a nullable CLR type gives a
        // nullable column, and a non-nullable value type gives a NOT NULL one.
        builder.Property(c => c.Utc);

        builder.Property(c => c.Periodicity);

        builder.Property(c => c.HourInterval);

        builder.Property(c => c.HourRangeStart);

        builder.Property(c => c.HourRangeEnd);

        builder.Property(c => c.ExpirationDate);

        builder.Property(c => c.DayOfTheWeek);

        builder.Property(c => c.DayOfMonth);

        builder.Property(c => c.LastTriggeredDate);

        builder.Property(c => c.TemplateId)
                    .HasMaxLength(40);

        builder.HasOne(c => c.Company);

        builder.HasOne(c => c.Query);

        builder.Property(c => c.QueryFilters);

        // HasMany with no inverse puts a foreign key back to this notification on each related
        // row.
        builder.HasMany(c => c.AddresseeEmails);

        builder.HasMany(c => c.WeekDays);

        builder.HasOne(c => c.EventType);

        builder.HasMany(c => c.QueryFiltersEventParametersMap);

        builder.HasMany(c => c.EventEntities);

        builder.HasOne(c => c.Language);
    }
}
