using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IXRIRIX.Presentation.X
{
    // Builds the page payload for a view model: all entries, or only those of the changed properties.
    public class PartialUpdater<TModel, TResult, TState> where TResult : new()
    {
        private readonly Func<TModel, TResult> _factory;
        private readonly Func<IEnumerable<string>, TState, TModel, TResult, bool> _baseUpdater;
        private readonly List<KeyValuePair<string, Action<TState, TModel, TResult>>> _mappings = new List<KeyValuePair<string, Action<TState, TModel, TResult>>>();

        public PartialUpdater(Func<TModel, TResult> factory, Func<IEnumerable<string>, TState, TModel, TResult, bool> baseUpdater)
        {
            _factory = factory;
            _baseUpdater = baseUpdater;
        }

        public PartialUpdater<TModel, TResult, TState> With(Expression<Func<TModel, object>> property, Action<TModel, TResult> apply)
        {
            return WithState(property, (state, model, res) => apply(model, res));
        }

        public PartialUpdater<TModel, TResult, TState> WithState(Expression<Func<TModel, object>> property, Action<TState, TModel, TResult> apply)
        {
            _mappings.Add(new KeyValuePair<string, Action<TState, TModel, TResult>>(PropertyName(property), apply));
            return this;
        }

        // A null props list means every entry.
        public TResult CreateObject(TModel model, IEnumerable<string> props, TState state)
        {
            var res = _factory != null ? _factory(model) : new TResult();
            var changed = props?.ToArray();
            _baseUpdater?.Invoke(changed, state, model, res);
            foreach (var mapping in _mappings)
            {
                if (changed == null || changed.Contains(mapping.Key))
                {
                    mapping.Value(state, model, res);
                }
            }

            return res;
        }

        private static string PropertyName(Expression<Func<TModel, object>> property)
        {
            var body = property.Body is UnaryExpression u ? u.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
