/*
 * Maps EventParameterTranslation, which holds one required name of up to 200 characters per set of
 * language Initials.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class EventParameterTranslationMapping : IEntityTypeConfiguration<EventParameterTranslation>
    {
        public void Configure(EntityTypeBuilder<EventParameterTranslation> builder)
        {
            builder.HasKey(c => c.Id);
            // Initials are required and capped at 10 characters.
            builder.Property(c => c.Initials).HasMaxLength(10).IsRequired();
            builder.Property(c => c.Name).HasMaxLength(200).IsRequired();
        }
    }
}
