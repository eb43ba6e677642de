/*
 * Builds the services from an optional appsettings.json in the working directory. Within one
 * scope, it creates the portal database schema if absent, then seeds it through StartDatabaseData.
 */
using Domain.DatabaseAiStartup;
using Infra.Context;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var configuration = new ConfigurationBuilder()
    .SetBasePath(Directory.GetCurrentDirectory())
    .AddJsonFile("appsettings.json", optional: true)
    .Build();

using var provider = Start.Registration.Build(configuration).BuildServiceProvider();
using var scope = provider.CreateScope();
scope.ServiceProvider.GetRequiredService<ModelContext>().Database.EnsureCreated();
await scope.ServiceProvider.GetRequiredService<StartDatabaseData>().Start();
