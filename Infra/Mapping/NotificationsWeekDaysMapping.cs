/*
 * Maps weekday rows: Id is the primary key and WeekDay is a NOT NULL column, so each row must
 * carry a value.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class NotificationsWeekDaysMapping : IEntityTypeConfiguration<NotificationsWeekDays>
{
    public void Configure(EntityTypeBuilder<NotificationsWeekDays> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.WeekDay)
            .IsRequired();
    }
}
