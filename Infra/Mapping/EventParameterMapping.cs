/*
 * Maps EventParameter with a required type of up to 20 characters, an optional name and translated
 * names.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Infra.Mapping
{
    public class EventParameterMapping : IEntityTypeConfiguration<EventParameter>
    {
        public void Configure(EntityTypeBuilder<EventParameter> builder)
        {
            builder.HasKey(c => c.Id);
            builder.Property(c => c.Type).HasMaxLength(20).IsRequired();
            builder.Property(c => c.Name).HasMaxLength(200);

            // The translated names are EventParameterTranslation rows linked by a foreign key
            // inferred by convention.
            builder.HasMany(c => c.TranslatedName);
        }
    }
}
