/*
 * Factory contracts with zero to four inputs. Inputs are contravariant and the product is
 * covariant, so an IFactory<string> can be used where an IFactory<object> is expected.
 */
namespace BrariVan.Common
{
    public interface IFactory<out TResult>
    {
        TResult Create();
    }

    public interface IFactory<in TParam, out TResult>
    {
        TResult Create(TParam param);
    }

    public interface IFactory<in TParam1, in TParam2, out TResult>
    {
        TResult Create(TParam1 param1, TParam2 param2);
    }

    public interface IFactory<in TParam1, in TParam2, in TParam3, out TResult>
    {
        TResult Create(TParam1 param1, TParam2 param2, TParam3 param3);
    }

    public interface IFactory<in TParam1, in TParam2, in TParam3, in TParam4, out TResult>
    {
        TResult Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4);
    }
}
