/*
 * Base class for view-model objects that raises PropertyChanged only when a backing value actually
 * changes. Each UpdateProperty overload compares the old and new values and stores the new one
 * only if they differ. It then raises the event by name, with the name given directly or read from
 * a property expression. Exceptions during comparison or storing are passed to ExceptionLogger and
 * rethrown. The virtual CheckConsistency hook runs before every update and every raise, and a
 * lazily created Anchors list holds disposables for derived classes.
 */
namespace BrariVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Threading;
    using GarlaTro.UI.Utility;

    /// <summary>
    /// ViewModelバインディング時に使用する UpdateProperty、RaisePropertyChanged に
    /// ADKの命名規則やログ取得を挿し込んだ NotificationModel
    /// </summary>
    public class NotificationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until Anchors is first read.
        /// </summary>
        private IList<IDisposable> _anchors;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected NotificationModel()
        {
        }

        /// <summary>
        /// 在接收屬性更改通知時發生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ページスコープで有効なスコープを取得します
        /// </summary>
        protected IList<IDisposable> Anchors
        {
            get
            {
                if (_anchors == null)
                {
                    // Only the first thread to swap in a list wins. A list built by a losing
                    // thread is dropped, so all callers get the same instance.
                    Interlocked.CompareExchange(ref _anchors, new List<IDisposable>(), null);
                }

                return _anchors;
            }
        }

        /// <summary>
        /// 更新保持任意类型属性的值并引发事件（若无变更则不通知）
        /// </summary>
        /// <param name="propertyExpression">属性表达式</param>
        /// <param name="targetValue">要设置的实际数据</param>
        /// <param name="newValue">变更后的数据</param>
        /// <param name="equalityComparer">验证相同值时动作的比较处理</param>
        /// <param name="onBeforeChangeCallback">在指定属性值变更前执行的动作</param>
        /// <typeparam name="T">保持属性的类型</typeparam>
        /// <returns>有无变更</returns>
        protected bool UpdateProperty<T>(Expression<Func<T>> propertyExpression, ref T targetValue, T newValue, IEqualityComparer<T> equalityComparer = null, Action onBeforeChangeCallback = null)
        {
            Guard.ArgumentIsNotNull(propertyExpression, "propertyExpression");

            // Runs before the comparison, so a derived check that throws stops the update before
            // anything is stored.
            this.CheckConsistency();

            try
            {
                // A null comparer falls back to EqualityComparer<T>.Default. For example, with
                // targetValue "a" and newValue "a" this returns false and raises nothing. With
                // "b", the field becomes "b", PropertyChanged fires and the result is true.
                if ((equalityComparer ?? EqualityComparer<T>.Default).Equals(targetValue, newValue))
                {
                    return false;
                }

                if (onBeforeChangeCallback != null)
                {
                    // Runs before the assignment, so the callback still sees the old value. If it
                    // throws, the value is left unchanged and no event is raised.
                    onBeforeChangeCallback();
                }

                targetValue = newValue;
            }
            catch (Exception exception)
            {
                ExceptionLogger.LogError(exception);
                throw;
            }

            // Placed outside the try, so handler exceptions are logged by
            // RaisePropertyChanged(string) rather than here. CheckConsistency runs again inside
            // that call.
            this.RaisePropertyChanged(propertyExpression);

            return true;
        }

        /// <summary>
        /// 更新保持任意类型属性的值并引发事件（若无变更则不通知）
        /// </summary>
        /// <param name="propertyName">變更属性名</param>
        /// <param name="targetValue">要设置的实际数据</param>
        /// <param name="newValue">变更后的数据</param>
        /// <param name="equalityComparer">验证相同值时动作的比较处理</param>
        /// <typeparam name="T">保持属性的类型</typeparam>
        /// <returns>有无变更</returns>
        protected bool UpdateProperty<T>(string propertyName, ref T targetValue, T newValue, IEqualityComparer<T> equalityComparer = null)
        {
            Guard.ArgumentIsNotNull(propertyName, "propertyName");

            this.CheckConsistency();

            try
            {
                if ((equalityComparer ?? EqualityComparer<T>.Default).Equals(targetValue, newValue))
                {
                    return false;
                }

                targetValue = newValue;
            }
            catch (Exception exception)
            {
                ExceptionLogger.LogError(exception);
                throw;
            }

            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// 更新保持任意类型属性的值并引发事件（若无变更则不通知。因进行装箱拆箱，不能放在聚合类里，但是保持属性不是自动属性之屬而声明时也能处理。）
        /// </summary>
        /// <param name="propertyExpression">属性表达式</param>
        /// <param name="targetValue">要设置的实际数据</param>
        /// <param name="targetValueSetter">值更新处理</param>
        /// <param name="newValue">变更后的数据</param>
        /// <param name="equalityComparer">验证相同值时动作的比较处理</param>
        /// <typeparam name="T">保持属性的类型</typeparam>
        /// <returns>有无变更</returns>
        protected bool UpdateProperty<T>(Expression<Func<T>> propertyExpression, T targetValue, Action<T> targetValueSetter, T newValue, IEqualityComparer<T> equalityComparer = null)
        {
            Guard.ArgumentIsNotNull(propertyExpression, "propertyExpression");

            this.CheckConsistency();

            try
            {
                if ((equalityComparer ?? EqualityComparer<T>.Default).Equals(targetValue, newValue))
                {
                    return false;
                }

                // The value is written only through the setter, so this overload works for values
                // that cannot be passed by ref, such as a property of another object.
                targetValueSetter(newValue);
            }
            catch (Exception exception)
            {
                ExceptionLogger.LogError(exception);
                throw;
            }

            this.RaisePropertyChanged(propertyExpression);

            return true;
        }

        /// <summary>
        /// 按照属性名发行属性变更通知
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            this.CheckConsistency();

            try
            {
                // Copied to a local so that a handler removed on another thread between the null
                // check and the call cannot cause a null invocation.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.LogError(exception);
                throw;
            }
        }

        /// <summary>
        /// 按照属性名发行属性变更通知
        /// </summary>
        /// <param name="propertyNames">属性名称</param>
        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            Guard.ArgumentIsNotNull(propertyNames, "propertyNames");
            // Each name raises its own event and runs CheckConsistency again. An empty array
            // raises nothing.
            foreach (var propertyName in propertyNames)
            {
                this.RaisePropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// 按照属性表达式发行属性变更通知
        /// </summary>
        /// <param name="propertyExpression">属性表达式</param>
        /// <typeparam name="T">属性类型</typeparam>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // The name is resolved through GetParameterName using this object's runtime type, not
            // the declaring type.
            var propertyName = propertyExpression.GetParameterName(this.GetType());
            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// 整合性的验证
        /// </summary>
        protected virtual void CheckConsistency()
        {
        }
    }
}
