/*
 * Gathers every binding expression validated through one scope and re-evaluates the whole set each
 * time any of them validates. Validate groups the expressions by data item, reads errors from
 * IDataErrorInfo taken from the item or from an IFactory, then pushes each gathered expression's
 * value to its source. The caller's binding fails only when one of its own expressions has an
 * error; other erroring expressions are then marked invalid too. IsValid records whether any error
 * was found. The nested ValidationContext keeps a per-thread chain of expressions being updated,
 * so validation re-entered through UpdateSource skips them.
 */
using System.ComponentModel;

namespace BrariVan.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive.Disposables;
	using Common;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;

	#endregion

	/// <summary>
	/// Validation scope tracks errors for all <see cref="ValidationRule"/> and can condition based on that error state.
	/// </summary>
	/// <example>
	/// <code>
	/// <![CDATA[
	/// <Grid DataContext="{Binding MyContext}">
	///    <Grid.Resources>
	/// 	    <v:ValidationScope x:Key="validationScope"/>
	///    </Grid.Resources>
	/// 	
	///    <TextBox>
	///        <TextBox.Text>
	///            <Binding Path="Name" UpdateSourceTrigger="PropertyChanged">
	///    			<Binding.ValidationRules>
	///    				<v:ScopedValidationRule ValidationScope="{StaticResource validationScope}" />
	///    		    </Binding.ValidationRules>
	///            </Binding>
	///        </TextBox.Text>
	///    </TextBox>
	/// 	
	///    <Button Content="Commit" IsEnabled="{Binding IsValid, Source=StaticResource validationScope, Mode=OneWay}" Command="{Binding CommitCommand}">
	/// 		<Button.CommandParameter>
	/// 			<MultiBinding Converter="{StaticResource validationConverter}" ConverterParameter="{StaticResource validationScope}">
	/// 				<MultiBinding.Bindings>
	///                    <Binding Path="Name" ValidatesOnDataErrors="True" NotifyOnValidationError="False" UpdateSourceTrigger="PropertyChanged"/>
	/// 				</MultiBinding.Bindings>
	/// 			</MultiBinding>
	/// 		</Button.CommandParameter>
	///    </Button>
	/// </Grid>
	/// ]]>
	/// </code>
	/// </example>
	public class ValidationScope : DependencyObject
	{
		#region Dependency Properties

		/// <summary>
		/// Defaults to true, so a scope that has not validated anything yet reads as valid.
		/// </summary>
		public static readonly DependencyProperty IsValidProperty =
			DependencyProperty.Register(
				"IsValid",
				typeof(bool),
				typeof(ValidationScope),
				new PropertyMetadata(true));

		public bool IsValid
		{
			get { return (bool)this.GetValue(IsValidProperty); }
			set { this.SetValue(IsValidProperty, value); }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Validates binding expressions based on <see cref="ValidationScope.ValidationContext.UpdatingExpressions"/> and <see cref="IDataErrorInfo.Error"/>.
		/// </summary>
		public ValidationResult Validate(ScopedValidationRule scopedValidationRule, params BindingExpression[] bindingExpressions)
		{
			// Expressions accumulate across calls, so every binding validated through this
			// scope that is still attached is rechecked; duplicates are ignored.
			foreach (var bindingExpr in bindingExpressions)
			{
				this._expressions.Add(bindingExpr);
			}

			// Expressions whose bindings have detached are dropped from the set and stop being
			// checked.
			this._expressions.RemoveWhere(e => e.Status == BindingStatus.Detached);

			// The error info is fetched once per data item. Each expression with a non-empty path
			// indexes it by that path and falls back to the object-wide Error when the indexer
			// returns null. For example, path "Name" with indexer null and Error "Invalid" yields
			// the tuple (expression, "Name", "Invalid").
			var errors = (from bindingExpr in this._expressions
						  group bindingExpr by bindingExpr.DataItem into grp
							let errorInfo = GetDataErrorInfo(grp)
							where errorInfo != null
							from exp in grp
							where exp.ParentBinding != null && exp.ParentBinding.Path != null &&  !string.IsNullOrEmpty(exp.ParentBinding.Path.Path)
							let error = errorInfo[exp.ParentBinding.Path.Path] ?? errorInfo.Error
							where !string.IsNullOrEmpty(error)
							select Tuple.Create(exp, exp.ParentBinding.Path.Path, error)).ToArray();

			// Expressions that an enclosing Validate on this thread is already updating are
			// excluded, so a re-entrant call caused by UpdateSource does not update them again.
			var expressionsToUpdate = this._expressions.Except(ValidationContext.Current.UpdatingExpressions).ToArray();

			// The context becomes current before the updates and is restored on dispose, even if
			// an update throws.
			using (new ValidationContext(expressionsToUpdate))
			{
				foreach (var bindingExpr in expressionsToUpdate)
				{
					bindingExpr.UpdateSource();
				}
			}

			try
			{
				// Uses errors computed before the updates; if none belong to the expressions
				// passed in, the caller is valid even though IsValid may become false because of
				// other bindings.
				if (!errors.Select(i => i.Item1).Intersect(bindingExpressions).Any())
				{
					return ValidationResult.ValidResult;
				}

				// Other erroring expressions not already flagged are marked invalid with this rule
				// so their controls show the error too; validating Name while Age has an error
				// marks Age.
				foreach (var bindingExpression in errors.Select(i => i.Item1).Except(bindingExpressions.AsEnumerable()).Where(i => !i.HasError))
				{
					System.Windows.Controls.Validation.MarkInvalid(bindingExpression, new ValidationError(scopedValidationRule, bindingExpression));
				}
				// The message joins every error in the scope, one per line, not just the caller's.
				return new ValidationResult(false, string.Join(Environment.NewLine, errors.Select(i => i.Item3)));
			}
			finally
			{
				// Placed in finally so IsValid is set on both return paths.
				this.IsValid = errors.Length == 0;
			}
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Holds each expression validated through this scope until its binding detaches.
		/// </summary>
		private readonly HashSet<BindingExpression> _expressions = new HashSet<BindingExpression>();

		#endregion

		#region Utility methods

		/// <summary>
		/// Uses the data item itself when it implements IDataErrorInfo, otherwise asks an IFactory
		/// for one; any other key, including null, yields null and its group is skipped.
		/// </summary>
		private static IDataErrorInfo GetDataErrorInfo(IGrouping<object, BindingExpression> grp)
		{
			var ret = grp.Key as IDataErrorInfo;
			if (ret != null)
			{
				return ret;
			}

			var factory = grp.Key as IFactory<IDataErrorInfo>;
			if (factory != null)
			{
				return factory.Create();
			}

			return null;
		}

		#endregion

		#region ValidationContext class

		private class ValidationContext : IDisposable
		{
			/// <summary>
			/// ThreadStatic gives each thread its own chain, so contexts only affect validation on
			/// the same thread.
			/// </summary>
			[ThreadStatic]
			private static ValidationContext current;

			private readonly ValidationContext _prev;

			private readonly HashSet<BindingExpression> _updatingExpressions = new HashSet<BindingExpression>();

			/// <summary>
			/// Construction makes this context current and links the previous one, so contexts must
			/// be disposed in reverse order of creation.
			/// </summary>
			public ValidationContext(IEnumerable<BindingExpression> expressions)
			{
				this._prev = current;
				current = this;

				foreach (var bindingExpression in expressions)
				{
					this._updatingExpressions.Add(bindingExpression);
				}
			}

			public static ValidationContext Current
			{
				// When none is active, a context with no expressions is constructed, and like any
				// construction it becomes current.
				get { return current ?? new ValidationContext(Enumerable.Empty<BindingExpression>()); }
			}

			public IEnumerable<BindingExpression> UpdatingExpressions
			{
				get
				{
					if (this._prev == null)
					{
						return this._updatingExpressions;
					}

					// Combines this level's expressions with those of every enclosing level.
					return this._updatingExpressions.Union(this._prev.UpdatingExpressions).Distinct();
				}
			}

			public void Dispose()
			{
				// Restores the enclosing context; a null previous value empties the thread's
				// chain.
				current = this._prev;
			}
		}

		#endregion
	}
}
