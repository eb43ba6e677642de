/*
 * Maps EventEntity with a required code of up to 100 characters, an optional name and a collection
 * of translated names.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class EventEntityMapping : IEntityTypeConfiguration<EventEntity>
    {
        public void Configure(EntityTypeBuilder<EventEntity> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.EntityCode).HasMaxLength(100).IsRequired();
            builder.Property(c => c.Name).HasMaxLength(200);

            // Each EventEntityTranslation row carries the name in one language, keyed by Initials.
            builder.HasMany(c => c.TranslatedName);
        }
    }
}
