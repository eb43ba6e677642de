/*
 * Maps profiles: Name is required text of at most 50 characters, Description is optional up to
 * 254, and Company is a single reference. Each AccessPermissions row holds a foreign key back to
 * its profile.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class ProfileMapping : IEntityTypeConfiguration<Profile>
{
    public void Configure(EntityTypeBuilder<Profile> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Description)
            .HasMaxLength(254);

        builder.Property(c => c.Name)
            .HasMaxLength(50)
            .IsRequired();

        builder.HasMany(c => c.AccessPermissions);

        builder.HasOne(c => c.Company);
    }
}
