/*
 * Configures EventType with required Type and ApiName of up to 100 characters each. It holds
 * collections of translated names, entities and parameters, each linked by a convention foreign
 * key.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Infra.Mapping
{
    public class EventTypeMapping : IEntityTypeConfiguration<EventType>
    {
        public void Configure(EntityTypeBuilder<EventType> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Type).HasMaxLength(100).IsRequired();
            builder.Property(c => c.ApiName).HasMaxLength(100).IsRequired();
            // Name is optional because the translated names can supply per-language text.
            builder.Property(c => c.Name).HasMaxLength(200);

            builder.HasMany(c => c.TranslatedName);
            builder.HasMany(c => c.Entities);
            builder.HasMany(c => c.Parameters);
        }
    }
}
