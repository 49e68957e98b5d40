/*
 * Wraps a given IProduction so it can be handed out through IProductionEventArgs, keeping the
 * reference exactly as passed, null included.
 */
using System.Runtime.CompilerServices;
using Syromex.AppFramework.Services;

public class ProductionProvider : IProductionEventArgs
{
    private IProduction production;

    public IProduction Production
    {
        get
        {
            return this.production;
        }
    }

    public ProductionProvider(IProduction production)
    {
        this.production = production;
    }
}
