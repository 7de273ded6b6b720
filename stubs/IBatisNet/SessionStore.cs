// Stand-in for iBATIS.NET's session stores: where a mapper keeps the session of the current request or thread.
using System.Collections;
using System.Web;

namespace IBatisNet.DataMapper.SessionStore
{
    public abstract class AbstractSessionStore
    {
        private readonly string _key;

        protected AbstractSessionStore(string sqlMapperId)
        {
            _key = "_IBATIS_LOCAL_SQLMAP_SESSION_" + sqlMapperId;
        }

        protected abstract IDictionary Items { get; }

        public SqlMapSession LocalSession
        {
            get { return Items[_key] as SqlMapSession; }
        }

        public void Store(SqlMapSession session)
        {
            Items[_key] = session;
        }

        public void Dispose()
        {
            Items.Remove(_key);
        }
    }

    /// <summary>The session lives in HttpContext.Current.Items inside a request, else per thread.</summary>
    public class HybridWebThreadSessionStore : AbstractSessionStore
    {
        [System.ThreadStatic]
        private static Hashtable _threadItems;

        public HybridWebThreadSessionStore(string sqlMapperId) : base(sqlMapperId) { }

        protected override IDictionary Items
        {
            get
            {
                if (HttpContext.Current != null)
                    return HttpContext.Current.Items;
                return _threadItems ?? (_threadItems = new Hashtable());
            }
        }
    }

    /// <summary>The session lives in HttpContext.Current.Items.</summary>
    public class WebSessionStore : AbstractSessionStore
    {
        public WebSessionStore(string sqlMapperId) : base(sqlMapperId) { }

        protected override IDictionary Items
        {
            get { return HttpContext.Current.Items; }
        }
    }
}
