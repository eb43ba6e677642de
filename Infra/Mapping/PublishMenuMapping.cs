/*
 * Maps publish menu entries: Key is required text of up to 20 characters, MenuSequence is NOT
 * NULL, and Title and TemplateId are optional with caps. Company and Presentation are single
 * references, and each Profiles row holds a foreign key back to its entry.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PublishMenuMapping : IEntityTypeConfiguration<PublishMenu>
{
    public void Configure(EntityTypeBuilder<PublishMenu> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Title)
            .HasMaxLength(100);

        builder.Property(c => c.Key)
            .HasMaxLength(20)
            .IsRequired();

        // ParentMenuKey is plain text capped like Key rather than a configured relationship, so
        // the database enforces no link to a parent row.
        builder.Property(c => c.ParentMenuKey)
            .HasMaxLength(20);

        builder.Property(c => c.MenuSequence)
           .IsRequired();

        builder.Property(c => c.IsCreateSubmenuItem);

        builder.Property(c => c.IsLeaf);

        builder.Property(c => c.IsPresentation);

        builder.Property(c => c.Selectable);

        builder.Property(c => c.TemplateId)
            .HasMaxLength(40);

        builder.HasOne(c => c.Company);

        builder.HasOne(c => c.Presentation);

        builder.HasMany(c => c.Profiles);
    }
}
