/*
 * Maps EmailLayout, which keys an HTML body by event and trigger type and links it to one
 * Language.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class EmailLayoutMapping : IEntityTypeConfiguration<EmailLayout>
    {
        public void Configure(EntityTypeBuilder<EmailLayout> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.EventType).HasMaxLength(100).IsRequired();
            // The HTML body is required and capped at 8000 characters, so a longer template is
            // rejected by the database.
            builder.Property(c => c.HtmlBody).HasMaxLength(8000).IsRequired();
            builder.Property(c => c.TriggerType).HasMaxLength(100).IsRequired();
            
            builder.HasOne(c => c.Language);
        }
    }
}
