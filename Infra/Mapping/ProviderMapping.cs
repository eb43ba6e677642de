/*
 * Maps providers with Id as the primary key and Description as required text limited to 50
 * characters.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class ProviderMapping : IEntityTypeConfiguration<Provider>
{
    public void Configure(EntityTypeBuilder<Provider> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Description)
            .HasMaxLength(50)
            .IsRequired();
    }
}
