/*
 * Keeps the client-side chat history for the world, nation and private channels, and sends the
 * player's messages. Messages arrive both from quick-sync pushes and from the reply to each
 * /chat/speak request. Both go through RefreshChatList, which trims, de-duplicates and appends
 * them per channel, then fires new_chat. OnStart creates the channel lists, so it must run before
 * GetChatList or a refresh.
 */
using System;
using System.Collections.Generic;
using System.Text;


using UnityEngine;


public class ChatController : XActorBehaviour
{
	private FeatureController m_featureCtrl;
	private PropController m_propCtrl;
	private JsonTree m_chatProp;

	private Dictionary<string, List<JsonTree>> m_chats = new Dictionary<string, List<JsonTree>>();

	private ChatController()
	{
	}

	protected override void OnStart()
	{
		base.OnStart();
		m_featureCtrl = GlobalManager.main_actor.GetFeatureController();
		m_propCtrl = GlobalManager.main_actor.GetPropController();
		m_chatProp = m_propCtrl.GetSubJsonTree("chat");
		m_chats["world"] = new List<JsonTree>();
		m_chats["nation"] = new List<JsonTree>();
		m_chats["private"] = new List<JsonTree>();

		gameObject.GetSyncController().SetQuickSyncListener(this, delegate(XEvent e) {
			JsonTree chats = e.ps.GetSubJsonTree("chat");
			if (chats == null)
			{
				return;
			}

			RefreshChatList(chats);
		});
	}

	public List<JsonTree> GetChatList(string channel)
	{
		return m_chats[channel];
	}

	public static int max_channel_show_count
	{
		get
		{
			return ConfigManager.misc.GetInt("max_client_chat_show_count");
		}
	}

	//说话
	public void SpeakPrivate(string target_uid, string words)
	{
		JsonTree msg = JsonTree.Create("channel", "private", "words", words, "target_uid", target_uid);
		__SendWords(msg);
	}

	private void __SendWords(JsonTree msg)
	{
	    string words = msg.GetString("words");
	    if (!String.IsNullOrEmpty(words))
	    {
	        // Line breaks are stripped before sending, with "\r\n" pairs removed first so no lone
	        // "\r" is left; for example "a\r\nb\nc" becomes "abc".
	        words = words.Replace("\r\n", string.Empty);
	        msg.SetString("words", words.Replace("\n", string.Empty));
	    }

		GlobalManager.requestMgr.Request("/chat/speak", msg, delegate(string url, JsonTree req, string error, JsonTree res )
		{
		    List<JsonTree> chats = new List<JsonTree>();
            // The server's echo of the sent message is wrapped as a one-item list under its
            // channel key, the same shape a sync push has, so it goes through the same merge.
            chats.Add(res.GetSubJsonTree("msg"));

            JsonTree chatJson = JsonTree.Create(msg.GetString("channel"), chats);
            RefreshChatList(chatJson);
			UIMgr.instance.OnEvent("ChatMainUI", "SendFinish", null);
		}, true, false);
	}

	public void SpeakWorld(string words)
	{
		if (!m_featureCtrl.IsFeatureOpen("world_chat"))
		{
			UIMgr.instance.ShowMessage(m_featureCtrl.GetFeatureOpenStr("world_chat"));
			return;
		}

		JsonTree msg = JsonTree.Create("channel", "world", "words", words);

		// When no free world messages are left, the player must confirm the diamond cost in a
		// dialog first; cancelling sends nothing.
		if (worldChatFreeTimes <= 0)
		{
			string text = string.Format(Localization.Get("s_world_chat_cost_diamond_prompt"), worldChatNeedDiamond);
			UIMgr.instance.ShowOKCancelMessageBox(text, delegate()
			{
                __SendWords(msg);
			}, null, string.Empty);
			return;
		}

		__SendWords(msg);
	}

	public void SpeakNation(string words)
	{
		JsonTree msg = JsonTree.Create("channel", "nation", "words", words);
	    __SendWords(msg);
	}

	public void SetHasNewMessage(string channel, bool hasNewMessage)
	{
		GuideController gc = gameObject.GetGuideController();
		gc.SetHandleState("chat." + channel, hasNewMessage);
	}


	//刷新聊天列表
	private void RefreshChatList(JsonTree chats)
	{
		// Any exception ends the whole refresh and is logged. For example, a channel key other
		// than world, nation or private makes the dictionary lookup throw.
		try
		{
			bool newMsgArrived = false;
			foreach (var kvp in chats)
			{
				string channel = kvp.Key;
				List<JsonTree> newMessages = chats.GetSubJsonTreeList(channel);
				if (newMessages.Count == 0)
				{
					continue;
				}
				newMsgArrived = true;

				var messages = m_chats[channel];

				//多移除掉一些，excessed的数量
				if (messages.Count + newMessages.Count > max_channel_show_count)
				{
					// The oldest messages are dropped before appending. With a limit of 50, 48
					// held and 5 new, the first 3 are removed, leaving 45. The count is capped at
					// the list size when the new batch alone is over the limit.
					var count = (messages.Count + newMessages.Count) - max_channel_show_count;
					if (count > messages.Count)
						count = messages.Count;
					if (count > 0)
						messages.RemoveRange(0, count);
				}

				// 倒序成列表
				newMessages.Reverse();

				bool hasNewMessage = false;
				for (int i = 0; i < newMessages.Count; i++)
				{
					var chat = newMessages[i];
					// A message whose sn is already held is skipped. For the private channel, the
					// highest sn seen is saved in PlayerPrefs under the player uid plus "sn", so
					// only messages newer than that raise the unread flag, even across sessions.
					if (!messages.Exists(delegate (JsonTree e) { return e.GetInt("sn") == chat.GetInt("sn"); } ))
					{
						messages.Add(chat);

						if (channel == "private")
						{
							string uid = m_propCtrl.GetString("uid");
							int oldSn = PlayerPrefs.GetInt(uid + "sn", 0);

							if (oldSn < chat.GetInt("sn"))
							{
								PlayerPrefs.SetInt(uid+"sn", chat.GetInt("sn"));
								hasNewMessage = true;
							}
						}
					}
				}

				if (channel == "private" )
				{
					if(!hasNewMessage)
					{
						continue;
					}
					SetHasNewMessage(channel, true);
				}
			}

			if (newMsgArrived)
			{
				GlobalManager.main_actor.GetEventController().FireEvent("new_chat", chats);
			}

		}
		catch (Exception e)
		{
			GlobalManager.LogException(e);
		}
	}

	public int worldChatFreeTimes { get{ return m_chatProp.GetInt("world_chat_free_times"); } }
	public DateTime lastWorldChatTime { get{ return m_chatProp.GetTime("last_world_chat_time", DateTime.MinValue); } }
	public int worldChatNeedDiamond { get{ return ConfigManager.misc.GetInt("world_chat_cost_diamond"); } }
}
