/*
 * Maps password history rows: Id is the key, Password is required text of at most 200 characters,
 * ChangeDate is NOT NULL, and User is a reference whose foreign key EF Core infers.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PasswordHistoryMapping : IEntityTypeConfiguration<PasswordHistory>
{
    public void Configure(EntityTypeBuilder<PasswordHistory> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Password)
            .HasMaxLength(200)
            .IsRequired();

        builder.Property(c => c.ChangeDate)
            .IsRequired();

        builder.HasOne(c => c.User);
    }
}
