/*
 * Maps slideshow dashboard rows: Id is the key, and Dashboard is a single reference whose foreign
 * key EF Core infers.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class SlideshowDashboardMapping : IEntityTypeConfiguration<SlideshowDashboard>
{
    public void Configure(EntityTypeBuilder<SlideshowDashboard> builder)
    {
        builder.HasKey(c => c.Id);

        builder.HasOne(c => c.Dashboard);
    }
}
