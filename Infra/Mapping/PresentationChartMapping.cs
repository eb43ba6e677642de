/*
 * Maps chart settings. ChartCode and ResultsType are required text capped at 100 characters.
 * ValueField, the axis labels and ColorSchemeName are optional with their own caps, and the
 * display flags and IsTimeline take EF Core defaults. Each GrouperFields row holds a foreign key
 * back to its chart.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PresentationChartMapping : IEntityTypeConfiguration<PresentationChart>
{
    public void Configure(EntityTypeBuilder<PresentationChart> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.ChartCode)
            .HasMaxLength(100)
            .IsRequired();

        builder.Property(c => c.ResultsType)
            .HasMaxLength(100)
                   .IsRequired();

        builder.Property(c => c.ValueField)
            .HasMaxLength(200);

        builder.Property(c => c.ColorSchemeName)
            .HasMaxLength(50);

        builder.Property(c => c.IsShowYAxis);

        builder.Property(c => c.IsShowYAxis);

        // Flag calls with no options keep conventions: a bool column is NOT NULL and a bool?
        // column is nullable.
        builder.Property(c => c.IsShowGradient);

        builder.Property(c => c.IsShowLegend);

        builder.Property(c => c.IsShowXAxisLabel);

        builder.Property(c => c.IsShowYAxisLabel);

        builder.Property(c => c.IsTimeline);

        builder.Property(c => c.IsShowLabels);

        builder.Property(c => c.IsShowDataLabels);

        builder.Property(c => c.IsShowGridLines);

        builder.Property(c => c.XAxisLabel)
            .HasMaxLength(200);

        builder.Property(c => c.YAxisLabel)
            .HasMaxLength(200);

        builder.HasMany(c => c.GrouperFields);
    }
}
