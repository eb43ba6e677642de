/*
 * Maps returning messages with Id as the key, TranslatedMessage as required text of up to 1000
 * characters, and Type as required text of up to 100; the mapping class is internal to this
 * assembly.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

internal class ReturningMessagesMapping : IEntityTypeConfiguration<ReturningMessages>
{
    public void Configure(EntityTypeBuilder<ReturningMessages> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.TranslatedMessage)
            .HasMaxLength(1000)
            .IsRequired();

        builder.Property(c => c.Type)
            .HasMaxLength(100)
            .IsRequired();
    }
}
