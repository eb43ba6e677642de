/*
 * Maps Login, which records a login attempt with its required time and success flag, optional
 * machine details and one User.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class LoginMapping : IEntityTypeConfiguration<Login>
    {
        public void Configure(EntityTypeBuilder<Login> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.DateTimeLogin).IsRequired();
            // IPMachine is capped at 20 characters and NameMachine at 100; both may be null.
            builder.Property(c => c.IPMachine).HasMaxLength(20);
            builder.Property(c => c.NameMachine).HasMaxLength(100);
            builder.Property(c => c.Success).IsRequired();

            builder.HasOne(c => c.User);
        }
    }
}
