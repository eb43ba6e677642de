/*
 * Maps addressee email rows for EF Core: Id is the primary key and Email is a required column
 * whose length is left to provider defaults.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class NotificationsAddresseeEmailsMapping : IEntityTypeConfiguration<NotificationsAddresseeEmails>
{
    public void Configure(EntityTypeBuilder<NotificationsAddresseeEmails> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Email).IsRequired();
    }
}
