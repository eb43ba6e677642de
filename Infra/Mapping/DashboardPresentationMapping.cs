/*
 * Maps DashboardPresentation, which places one Presentation on a dashboard grid using Cols, Rows,
 * X and Y.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class DashboardPresentationMapping : IEntityTypeConfiguration<DashboardPresentation>
    {
        public void Configure(EntityTypeBuilder<DashboardPresentation> builder)
        {
            builder.HasKey(c => c.Id);
            builder.HasOne(c => c.Presentation);

            // IsRequired makes these four grid values non-nullable columns, so a placement cannot
            // be saved without them.
            builder.Property(c => c.Cols).IsRequired();
            builder.Property(c => c.Rows).IsRequired();
            builder.Property(c => c.X).IsRequired();
            builder.Property(c => c.Y).IsRequired();
        }
    }
}
