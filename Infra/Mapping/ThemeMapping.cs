/*
 * Maps Theme: the display settings and the Name are capped at 254 characters, the two logo
 * properties keep conventional mapping, and each theme links to one company.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class ThemeMapping : IEntityTypeConfiguration<Theme>
    {
        public void Configure(EntityTypeBuilder<Theme> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Background).HasMaxLength(254);
            builder.Property(c => c.Content).HasMaxLength(254);
            builder.Property(c => c.Footer).HasMaxLength(254);
            builder.Property(c => c.Header).HasMaxLength(254);
            // Listed without facets, so the logo has no length limit, and its column type and
            // nullability follow EF conventions for its CLR type.
            builder.Property(c => c.ExpandedLogo);
            builder.Property(c => c.Menu).HasMaxLength(254);
            builder.Property(c => c.MenuItems).HasMaxLength(254);
            builder.Property(c => c.Name).HasMaxLength(254);
            builder.Property(c => c.Primary).HasMaxLength(254);
            builder.Property(c => c.MiniatureLogo);
            builder.Property(c => c.TableCard).HasMaxLength(254);
            builder.Property(c => c.Text).HasMaxLength(254);

            builder.HasOne(c => c.Company);
        }
    }
}
