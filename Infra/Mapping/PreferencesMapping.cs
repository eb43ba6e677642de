/*
 * Maps preferences: Id is the key, Language and Theme are references with convention-inferred
 * foreign keys, and SideMenu is optional text capped at 100 characters.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PreferencesMapping : IEntityTypeConfiguration<Preferences>
{
    public void Configure(EntityTypeBuilder<Preferences> builder)
    {
        builder.HasKey(c => c.Id);

        builder.HasOne(c => c.Language);

        builder.Property(c => c.SideMenu)
            .HasMaxLength(100);

        builder.HasOne(c => c.Theme);
    }
}
