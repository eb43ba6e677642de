/*
 * Maps EventEntityTranslation: one name per language Initials, both required.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class EventEntityTranslationMapping : IEntityTypeConfiguration<EventEntityTranslation>
    {
        public void Configure(EntityTypeBuilder<EventEntityTranslation> builder)
        {
            builder.HasKey(c => c.Id);
            // Initials are capped at 10 characters, while Language.Initials is capped at 5.
            builder.Property(c => c.Initials).HasMaxLength(10).IsRequired();
            builder.Property(c => c.Name).HasMaxLength(200).IsRequired();
        }
    }
}
