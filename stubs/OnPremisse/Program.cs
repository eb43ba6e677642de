// Stand-in for the customer's on-premises data service that ProviderApiOnPremisse posts to.
// Start: dotnet run --project stubs/OnPremisse -- --urls http://127.0.0.1:PORT
OnPremisse.Service.Build(args).Run();
