/*
 * Holds the login ID and password returned at login and copies each non-empty value into the local
 * user account.
 */
using LitJson;
using UnityEngine;

namespace HERO.Net
{
	public class ResRLogin : ResponseBase
	{
		public ResRLogin()
		{
		}

		public string login_id { get; set; }                        //ログインID

		public string login_passwd { get; set; }                //パスワード

		public override void ApplyToLocal()
		{
			Debug.Log("*******ApplyToLocal");
            if (!string.IsNullOrEmpty(login_id))
            {
                HERONetwork.UserAccount.ApplyGUID(login_id);
            }

			if (!string.IsNullOrEmpty(login_passwd))
			{
		        HERONetwork.UserAccount.ApplyPassWord(login_passwd);
			}

		}

		/// <summary>
		/// A null argument keeps the current value; an empty string replaces it but ApplyToLocal
		/// then skips it, so the account keeps its previous value.
		/// </summary>
		public void UpdateLoginInfo(string id,string pass)
		{
			if (id != null)
			{
				login_id = id;	
			}

			if (pass != null)
			{
				login_passwd = pass;
			}
			ApplyToLocal();

		}
		
		public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResRLogin>(json);
        }
	}
}
