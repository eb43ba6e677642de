/*
 * Maps notification entity rows: Id is the primary key, and Entity is a single reference whose
 * foreign key EF Core infers by convention.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class NotificationsEntitiesMapping : IEntityTypeConfiguration<NotificationsEntities>
{
    public void Configure(EntityTypeBuilder<NotificationsEntities> builder)
    {
        builder.HasKey(c => c.Id);

        builder.HasOne(c => c.Entity);
    }
}
