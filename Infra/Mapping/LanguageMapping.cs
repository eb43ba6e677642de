/*
 * Maps Language with an Id key, a name of up to 254 characters and initials of up to 5 characters,
 * both nullable.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class LanguageMapping : IEntityTypeConfiguration<Language>
    {
        public void Configure(EntityTypeBuilder<Language> builder)
        {
            builder.HasKey(c => c.Id);
            builder.Property(c => c.Name).HasMaxLength(254);
            builder.Property(c => c.Initials).HasMaxLength(5);
        }
    }
}
