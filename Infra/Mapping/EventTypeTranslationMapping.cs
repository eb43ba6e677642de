/*
 * Maps EventTypeTranslation, which holds one required name of up to 200 characters for each
 * language Initials value.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class EventTypeTranslationMapping : IEntityTypeConfiguration<EventTypeTranslation>
    {
        public void Configure(EntityTypeBuilder<EventTypeTranslation> builder)
        {
            builder.HasKey(c => c.Id);
            // Initials are required and capped at 10 characters.
            builder.Property(c => c.Initials).HasMaxLength(10).IsRequired();
            builder.Property(c => c.Name).HasMaxLength(200).IsRequired();
        }
    }
}
