using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;

#if UNITY_EDITOR || UNITY_STANDALONE_WIN
	using TalriNix.SDK.UnitySDK;
#endif
using UnityEngine;
using TalriNix.SDK.Tools;
using Debug = UnityEngine.Debug;
using TalriNix.SDK.Tools.Utils;

namespace TalriNix.SDK {
	/// Класс для работы с игровыми профайлами и соцсетями.
	public static class ProfileManager
	{
		

		private const string LOGGER_PREFIX = "[TalriNix.SDK.ProfileManager] ";

		//  Profile API

		/// Тип функции синхронизации ачивок.
		/// \param result код завершения.
		/// \param achievements Сежержимое таблицы ачивок.
		public delegate void SynchAchievementsCallBack(int result, Dictionary<int, int> achievements);

		internal delegate void SynchAchievementsInternalCallBack(int result, IntPtr id, IntPtr value, int count);


		private static SynchAchievementsCallBack on_synch_achievements = null;

		/// Регистрация обработчика синхронизации ачивок.
		public static void RegisterSynchAchievementsCallBack(SynchAchievementsCallBack cb)
		{
			on_synch_achievements = cb;
		}

		// Регистрация социальных сетей
		// -----------------------------
		//===SOCIAL NETWORKS  данные в социальные сети==============

		/// Функция для возврата данных из социальных сетей.
		/// \param dataPair Полученные данные.
		public delegate void SocialDataCallBack(Dictionary <string, byte[]> dataPair);



		public delegate void nativeSocialDataCallBack(IntPtr keys, IntPtr counts, IntPtr values);

		
		private static SocialDataCallBack social_data_cb_ = null;
		/**
		 * Обработчик получения данных с соц. сетей, вызываемый из нативного кода.
		 * Извлекает данные из IntPtr и передает их зарегистрированной callback функции.
		 */
		[AOT.MonoPInvokeCallback(typeof(nativeSocialDataCallBack))]
		private static void profileSocialDataCallBack(IntPtr keys, IntPtr counts, IntPtr values)
		{
			if (social_data_cb_ != null) {
				if (keys == System.IntPtr.Zero || values == System.IntPtr.Zero || counts == IntPtr.Zero) {
					social_data_cb_(new Dictionary<string, byte[]> ());
					return;
				}
				IntPtrReader keysReader = new IntPtrReader (keys);
				string[] ke = keysReader.readStringArray ();

				IntPtrReader countsReader = new IntPtrReader (counts);
				int[] co = countsReader.readInt32Array ();
				int valueLen = 0;
				for (int i = 0; i < co.Length; ++i){
					valueLen += co[i];
				}

				IntPtrReader valueReader = new IntPtrReader (values);
				byte[] va = valueReader.readInt8Array ();

				if (valueLen == va.Length) {
					int dataOffset = 0;
					Dictionary <string, byte[]> data = new Dictionary<string, byte[]>();
					for (int i = 0; i < ke.Length; ++i){
						if (!data.ContainsKey(ke[i])){
							int valLen = co[i];
							byte[] value = new byte[valLen];
							for (int j = 0; j < valLen; ++j){
								value[j] = va[dataOffset+j];
							}
							dataOffset += valLen;
							//Store in map
							data.Add(ke[i], value);
						}
					}

					social_data_cb_(data);
				}
			}
		}

		/// Тип функции регистрации входа в социальные сети.
		public delegate void NetworkResultCallback(int result, int network);


		private static NetworkResultCallback login_cb_ = null;
		/**
		 * Обработчик входа в соц. сеть, вызываемый из нативного кода.
		 */
		[AOT.MonoPInvokeCallback(typeof(NetworkResultCallback))]
		private static void SocialNetworkLoginCallback(int result, int network)
		{
			if (login_cb_ != null) login_cb_(result, network);
		}

		private static NetworkResultCallback logout_cb_ = null;
		/**
		 * Обработчик выхода из соц. сети, вызываемый из нативного кода.
		 */
		[AOT.MonoPInvokeCallback(typeof(NetworkResultCallback))]
		private static void SocialNetworkLogoutCallback(int result, int network)
		{
			if (logout_cb_ != null) logout_cb_(result, network);
		}

		/// <summary>
		/// Register get social data callback.
		/// </summary>
		/// <param name="cb">Cb.</param>
		public static void registerGetDataCallback(SocialDataCallBack cb)
		{
			social_data_cb_ = cb;
		}

		/// <summary>
		/// Регистрация SocialNetworkC callback.
		/// Регистрация функции логина в социальную сеть
		/// </summary>
		/// <param name="cb">Cb.</param>
		public static void registerLoginCallback (NetworkResultCallback cb)
		{
			login_cb_ = cb;
		}
		/// <summary>
		/// Регистрация SocialNetworkC callback.
		/// Регистрация функции выхода из социальной сети
		/// </summary>
		/// <param name="cb">Cb.</param>
		public static void registerLogoutCallback (NetworkResultCallback cb)
		{
			logout_cb_ = cb;
		}


		/// Тип функции для получения списка друзей.
		public delegate void FriedListCallback(IntPtr names, IntPtr avatars, IntPtr ids, IntPtr scores);

		/// Enum значения для задания фильтра списка друзей.
		public enum FriendListFilter {
			FRIENDLIST_FILTER_ALL, 
			FRIENDLIST_FILTER_APP_USERS_ONLY,
			FRIENDLIST_FILTER_APP_USERS_EXCLUDE
		}

		private static FriedListDelegate friend_list_cb_ = null;

		/// Тип функции возвращаемой друзей.
		/// \param friends Друзья.
		public delegate void FriedListDelegate(SNUser[] friends);

		/**
		 * Обработчик получения списка друзей, вызываемый из нативного кода.
		 */
		[AOT.MonoPInvokeCallback(typeof(FriedListCallback))]
		private static void SocialFriedListCallback(IntPtr names, IntPtr avatars, IntPtr ids, IntPtr scores)
		{
			if (friend_list_cb_ == null) return;
			IntPtrReader readerNames = new IntPtrReader (names);
			IntPtrReader readerAvatars = new IntPtrReader (avatars);
			IntPtrReader readerIds = new IntPtrReader (ids);
			IntPtrReader readerScores = new IntPtrReader (scores);

			string rNames = readerNames.readString ();
			string rAvatars = readerAvatars.readString ();
			string rIds = readerIds.readString ();
			string rScores = readerScores.readString ();

			int friendQnt = 0;

			string[] namesp = null;
			string[] avatarsp = null;
			string[] idsp = null;
			string[] scoresp = null;

			char[] separator = new char[]{ ';' };
			if (rNames != null) {
				namesp = rNames.Split (separator, StringSplitOptions.RemoveEmptyEntries);
			}

			if (rAvatars != null) {
				avatarsp = rAvatars.Split (separator, StringSplitOptions.RemoveEmptyEntries);
			}

			if (rIds != null) {
				idsp = rIds.Split (separator, StringSplitOptions.RemoveEmptyEntries);
			}
			if (rScores != null) {
				scoresp = rScores.Split (separator, StringSplitOptions.RemoveEmptyEntries);
			}

			friendQnt = 0;

			if (namesp != null && namesp.Length > friendQnt)
				friendQnt = namesp.Length;

			if (avatarsp != null && avatarsp.Length > friendQnt)
				friendQnt = avatarsp.Length;

			if (idsp != null && idsp.Length > friendQnt)
				friendQnt = idsp.Length;

			if (scoresp != null && scoresp.Length > friendQnt)
				friendQnt = scoresp.Length;

			Debug.Log ("namesp.Length = " + (namesp != null ? namesp.Length : 0));
			SNUser[] friends = new SNUser[friendQnt];
			for (int i = 0; i < friends.Length; i++) {
				if (namesp != null && namesp.Length > i) {
					friends [i].name = namesp [i];
				} else {
					friends [i].name = "";
				}

				if (avatarsp != null && avatarsp.Length > i) {
					friends [i].avatarUrl = avatarsp [i];
				} else {
					friends [i].avatarUrl = "";
				}

				if (idsp != null && idsp.Length > i) {
					friends [i].id = idsp [i];
				} else {
					friends [i].id = "";
				}
				if (scoresp != null && scoresp.Length > i) {
					friends [i].scores = scoresp [i];
				} else {
					friends [i].scores = "";
				}
			}

			Debug.Log ("friends.Length = " + friends.Length);
			friend_list_cb_ (friends);
		}

		/// <summary>
		/// Регистрация SocialNetworkC callback.
		/// Регистрация функции для примкновения списка друзей
		/// </summary>
		/// <param name="cb">Cb.</param>
		public static void registerFriendListCallback (FriedListDelegate cb)
		{
			friend_list_cb_ = cb;
		}



		// Регистрация покупок
		// -----------------------------
		//===PURCHASE=====

		public delegate void RegisterProductsInfoLoadedDelegate(
			Dictionary<string, string> products);

		internal delegate void RegisterProductsInfoLoadedDelegateInternal (IntPtr prices, IntPtr ids, int count);

		private static RegisterProductsInfoLoadedDelegate product_info_cb_ = null;
		/**
		* Обработчик получения списка товаров с ценами, вызываемый из нативного кода.
		* Извлекает данные из IntPtr и передает их зарегистрированной callback функции.
		*/
		[AOT.MonoPInvokeCallback(typeof(RegisterProductsInfoLoadedDelegateInternal))]
		private static void ProductsInfoLoadedFunc(IntPtr prices, IntPtr ids, int count)
		{
			Debug.Log("ProductsInfoLoadedFunc: called. count = " + count);
			if (product_info_cb_ == null) {
				Debug.Log("ProductsInfoLoadedFunc CallBack is null!");
				return;
			}
			if (count == 0 || prices == IntPtr.Zero || ids == IntPtr.Zero) {
				Debug.Log("ProductsInfoLoadedFunc: no products found");
			product_info_cb_(null);
				return;
			}

			Debug.Log("product_info_cb_!=null");

			Dictionary<string, string> product_map = new Dictionary<string, string>();

			IntPtr[] pointers_prices = new IntPtr[count];
			IntPtr[] pointers_ids = new IntPtr[count];
			Marshal.Copy(prices, pointers_prices, 0, count);
			Marshal.Copy(ids, pointers_ids, 0, count);

			for (int i = 0; i < count; i++) {
				String sId = Marshal.PtrToStringAuto(pointers_ids[i]);
				String sValue = Marshal.PtrToStringAuto(pointers_prices[i]);
				Debug.Log("ProductsInfoLoadedFunc sID = " + sId + " sValue = " + sValue);
				product_map.Add(sId, sValue);
			}
			product_info_cb_ (product_map);
		}

		/// Функция регистрации обработчика получения списка товаров с ценами.
		/// \param cb Функция \ref RegisterProductsInfoLoadedDelegate, вызываемая при получении списка товаров.
		public static void registerProductInfoCallBack(RegisterProductsInfoLoadedDelegate cb)
		{
			product_info_cb_ = cb;
			#if UNITY_EDITOR || UNITY_STANDALONE_WIN
				if (!Natives.Available())
					ProfileManagerUnity.ProductInfoCb = cb;
			#endif
		}

		/// Тип функции для загрузки данных
		public delegate void LoadDelegate(byte[] data);

		internal delegate void LoadInternalDelegate(IntPtr ptr);


		private static LoadDelegate on_load_ = null;

		/// Функция регистрации обработчика события загрузки данных игрового профайла.
		/// \param cb Функция \ref LoadDelegate, вызываемая при загрузке данных.
		public static void registerLoadCallback(LoadDelegate cb)
		{
			on_load_ = cb;
		}


		/// Тип функции для сохранения данных
		public delegate byte[] SaveDelegate();

		internal delegate IntPtr SaveInternalDelegate();

		private static SaveDelegate on_save_ = null;

		/// Функция регистрации обработчика события сохранения данных игрового профайла.
		/// \param cb Функция \ref SaveDelegate, вызываемая при сохранении данных.
		public static void registerSaveCallback(SaveDelegate cb)
		{
			on_save_ = cb;
		}


		/** @addtogroup SYNCH_SERVER_IF
		@{
		*/

		/// Тип функции для преобразования данных игрового профайла сохраненных на сервере и в сохранении на устройстве.
		/// \param server_data Сохранение на сервере
		/// \return \p true, когда сохранение на сервере перезаписывается сохранением пользователя, \p false в обратном случае
		public delegate bool SynchComparatorDelegate(byte[] server_data);

		public static SynchComparatorDelegate synch_compare_ = null;

		/// Функция регистрации обработчика события преобразования данных игрового профайла сохраненных на сервере и в сохранении на устройстве.
		/// \param cb Функция \ref SynchComparatorDelegate, вызываемая для преобразования данных сохранения на сервере и на устройстве.
		public static void registerSynchCompareCallback(SynchComparatorDelegate cb)
		{
			synch_compare_ = cb;
		}

		//===LEADERBOARD=====

		/// Тип функции для получения данных о результатах
		/// \param result Код завершения.
		/// \param scores Элементы таблици результатов, \p null при ошибке.
		public delegate void GetScoresCallBack(int result, Scores[] scores);

		internal delegate void GetScoresInternalCallBack (int result, IntPtr positions, IntPtr names, IntPtr scores, int count, int own);

		internal delegate void GetScoresInternalDelegate(int error, IntPtr positions, IntPtr names, IntPtr records);

		public delegate void GetScoresResultDelegate(int error, int[] positions, string[] names, long[] records);

		/// Тип функции отправки результатов.
		/// \param result Код завершения.
		/// \param global Строка, занимаемая результатом игрока в общем зачете.
		/// \param month Строка, занимаемая результатом игрока в рейтинге за месяц.
		/// \param week Строка, занимаемая результатом игрока в рейтинге за неделю.
		public delegate void SubmitScoreCallBack(int result, int global, int month, int week);

		internal delegate void SubmitScoresInternalDelegate(
			int error, int record_id, int global_pos, int mounth_pos, int week_pos);

		public delegate void SubmitScoresResultDelegate(int error, int global_pos, int mounth_pos, int week_pos);



		private static SubmitScoreCallBack on_submit_scores = null;

		[AOT.MonoPInvokeCallback(typeof(SubmitScoreCallBack))]
		private static void InternalSubmitScoreCallBack(int result, int global, int month, int week)
		{
			if (on_submit_scores == null) Debug.LogError("SubmitScoreCallBack in null");
			else on_submit_scores(result, global, month, week);
		}

		private static GetScoresCallBack on_get_scores = null;

		[AOT.MonoPInvokeCallback(typeof(GetScoresInternalCallBack))]
		private static void InternalGetScoresCallBack (int result, IntPtr positions,
			IntPtr names, IntPtr scores, int count, int own) 
		{
			if (on_get_scores == null) {
				Debug.LogError("GetScoresCallBack in null");
				return;
			}
			if (count == 0){
				on_get_scores(result, null);
				return;
			}
			int[] pos = new int[count];
			string[] name = new string[count];
			string[] sco = new string[count];
			Scores[] result_scores = new Scores[count];
			Marshal.Copy (positions, pos, 0, count);
			string scoresString = Marshal.PtrToStringAnsi (names);
			name = scoresString.Split(new char[]{'`'}, StringSplitOptions.RemoveEmptyEntries);
			scoresString = Marshal.PtrToStringAnsi (scores);
			sco = scoresString.Split(new char[]{'`'}, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < count; ++i){
				result_scores[i].Name = i < name.Length ? name[i] : "";
				result_scores[i].Position = pos[i];
				result_scores[i].Score = i < sco.Length ? sco[i] : "";
				result_scores[i].User = false;
			}
			if (own >= 0 && own < count) result_scores[own].User = true;
			on_get_scores(result, result_scores);
		}

		/// Функция регистрации обработчика получения таблицы результатов.
		/// \param cb Функция \ref GetScoresCallBack, вызываемая при получении результатов.
		public static void registerGetScoresCallBack(GetScoresCallBack cb)
		{
			on_get_scores = cb;
		}

		/// Функция регистрации обработчика отправки результата.
		/// \param cb Функция \ref SubmitScoreCallBack, вызываемая после отправки результата.
		public static void registerSubmitScoreCallBack(SubmitScoreCallBack cb)
		{
			on_submit_scores = cb;
		}
		
	
		/**
		* Обработчик загрузки данных игрового профайла, вызываемый из нативного кода.
		*/
		[AOT.MonoPInvokeCallback(typeof(LoadInternalDelegate))]
		private static void loadCallback (IntPtr ptr)
		{
			
			Debug.Log ("[UNITY] load callback");
			IntPtrReader reader = new IntPtrReader (ptr);
			Byte[] data = reader.readInt8Array ();

			if (on_load_ != null) on_load_(data);
		}


		[AOT.MonoPInvokeCallback(typeof(SaveInternalDelegate))]
		private static IntPtr saveCallback ()
		{
			Debug.Log ("[UNITY] save callback");
			if (on_save_ == null) {
				Debug.Log ("[UNITY] on_save_ == null");
				return IntPtr.Zero;
			}

			IntPtrWriter writer = new IntPtrWriter ();
			byte[] data = on_save_ ();

			writer.allocate (data.Length + 4, true);
			writer.writeInt8Array (data);
			return writer.ptr ();
		}



		[AOT.MonoPInvokeCallback(typeof(LoadInternalDelegate))]
		private static void loadFromServerCallback (IntPtr ptr)
		{
			Debug.Log ("[UNITY] load from server callback");
			IntPtrReader reader = new IntPtrReader (ptr);
			byte[] data = reader.readInt8Array ();
			Debug.Log ("[SYNCH] Data from server length : " + data.Length);
			if (synch_compare_ != null && synch_compare_(data)) {
				Natives.profileSaveToServer ();
			}
		}

		public delegate void BoolParamDelegate(bool flag);

		[AOT.MonoPInvokeCallback(typeof(BoolParamDelegate))]
		private static void isServerSaveExistsCallback (bool exists)
		{ 
			if (!exists) { 
				Natives.profileSaveToServer ();
			} else {
				Natives.profileLoadFromServer ();
			}
		}



		// Профиль

		// Сохранить профиль на сервере после загрузки с устройства
		/// Синхронизировать сохранения игрока с сохранениями на сервере
		public static void synchToServer ()
		{
			Natives.profileIsServerSaveExists();	
		}



		// Удалить с сервера
		/// Удаляет с сервера игровые данные игрока
		public static void deleteServerSave ()
		{
			Natives.profileDeleteServerSave ();	
		}



		// Загрузить игровую информацию с сервера
		/// Загружает игровые данные с сервера
		public static void loadFromServer ()
		{
			Natives.profileLoadFromServer ();
		}



		// Сохранить игровую информацию на сервер
		/// Сохраняет игровые данные на сервер
		public static void saveToServer ()
		{
			Natives.profileSaveToServer ();
		}




		// Показ ачивок

		[AOT.MonoPInvokeCallback(typeof(ShowAchievementsCallBack))]
		private static void internalShowAchievementsCallBack (int result)
		{
			if (AchievementsCallBack != null)
				AchievementsCallBack (result);
		}

		/// Запросить данные о товарах с ценами
		public static void requestProductsInfo(int[] productsId)
		{
			#if UNITY_EDITOR || UNITY_STANDALONE_WIN
			if (Natives.Available())
			{
			#endif
				Debug.Log("requestProductsInfo start");
				int sizeOfInt = 4;
				IntPtr ptr_inapps = Marshal.AllocHGlobal(productsId.Length * sizeOfInt);
				for (int i = 0; i < productsId.Length; i++)
				{
					Marshal.WriteInt32(ptr_inapps, i * sizeOfInt, productsId[i]);
				}
				Natives.RequestProductsInfo(ptr_inapps, productsId.Length);
			#if UNITY_EDITOR || UNITY_STANDALONE_WIN
			}
			else
			{
				ProfileManagerUnity.requestProductsInfo(productsId);
			}
			#endif
		}

		// Связь с соц сети
		/// Открыть страницу сервера в соц сети
		public static void openExternalNetworkURL (SocialNetwork ext_net)
		{
			if (Application.isEditor) return; 
			if (Natives.Available ()) {
				if (!Natives.isExternalNetworkURLAvailable ((int)ext_net)) {
					Debug.Log ("[ProfileManager::openExternalNetworkURL]Network is not available!!!!!");
				} else {
					Natives.openExternalNetworkURL ((int)ext_net);
				}
			} else {
				string url = Strings.getProperty ("SSURL" + ((int)ext_net));
				if (url != null) {
					Application.OpenURL (url);
				}
			}
		}

		// Создание профиля
		// -----------------------------

		public static int createProfile ()
		{
			return createProfile (null);

		}

		/// Создает игровой профиль
		/// \param name Имя создаваемого игрового профиля.
		/// \return Код завершения, \ref successCodes "успех", код ошибки или номер созданного игрового профиля.
		public static int createProfile (string name)
		{
			if (Application.isEditor)
				return -2;
			if (!Core.Initialized()) {
				Debug.LogError(LOGGER_PREFIX + "createProfile : is need to init Core RENSAFEN before.");
				return -3;
			}

			if (string.IsNullOrEmpty(name))
				name = "defaultUnityName";
			int result = Natives.profileNewProfile (name);
			return result;
		}


		// Получить информаци о профиле из соц сети
		/// Получить информаци о профиле из соц сети
		public static void getActiveProfileInfo (SocialNetworkProfiler network_number)
		{
			if (Natives.Available ()) {
				Natives.profileActiveProfileGetInfo (network_number);
			}
		}

		// Отправка данных в соц сети 

		public static void Invite (SocialNetworkProfiler network_number, string message, SNUser[] users)
		{
			if (Natives.Available ())
				Natives.profileSocialNetworkInvite ((int)network_number, message, users);
		}

		public static void SubmitData (SocialNetworkProfiler network_number, string key, byte[] data)
		{
			if (Natives.Available ())
				Natives.profileSocialNetworkSubmitData ((int)network_number, key, data);
		}

		public static void GetData (SocialNetworkProfiler network, string[] keys)
		{
			SNUser user = new SNUser();
			user.id = null;
			GetData ((int)network, user, keys);
		}

		public static void GetData (int network, SNUser user, string[] keys)
		{
		if (Natives.Available ())
			Natives.profileSocialNetworkGetData (network, keys, user.id, profileSocialDataCallBack);
		}

		/// Типы соц. сетей, для SNProfiler
		public enum SocialNetworkProfiler {
			FACEBOOK,
			GAMECENTER,
			GOOGLE_PLAY_GAMES,
			FAKE,
			VK,
			YOURCRAFT
		}

		//Окончание Соц. сети
		// -----------------------------

		/// Проверить существование имени профиля
		/// \return \p true, если имя существует, \p false в обратном случае
		public static bool profileNameExists (string name)
		{
			if (Application.isEditor)
				return false;
			if (!Core.Initialized()) {
				Debug.LogWarning(LOGGER_PREFIX + "profileNameExists : is need to init Core RENSAFEN before.");
				return false;
			}
			IntPtrWriter ipwName = new IntPtrWriter ();
			ipwName.allocateString (name);
			IntPtr ipName = ipwName.ptr ();
			bool exists = Natives.profileNameExists (ipName);
			ipwName.release ();
			return exists;
		}

		/// Активировать существующий профиль
		/// \param index Номер профиля в списке.
		/// \return \p true, если активация произошла успешно, \p false в обратном случае</returns>
		/// <seealso cref="getProfileIndexByName"/>
		public static bool activateProfile (int index)
		{
			return Natives.profileActivateProfile (index);
		}

		/// Получить номер профиля по его имени
		/// \note Перед вызовом этой функции необходимо создать профайл
		/// \see createProfile
		/// \param name Имя необходимого игрового профиля
		/// \return Номер профиля или \p INVALID_PROFILE_ID в случае отсутствия профиля с запрошенным именем
		public static int getProfileIndexByName (string name)
		{
			IntPtrWriter ipwName = new IntPtrWriter ();
			ipwName.allocateString (name);
			IntPtr ipName = ipwName.ptr ();
			int result = Natives.profileGetIndexByName (ipName);
			ipwName.release ();
			return result;
		}

		///	Получить текущее значение (очков) в таблице результатов
		/// \param table_id Уникальный ID таблицы в игре
		/// \return Возвращает значение таблицы с запрошенным номером в таблицах текущего профиля
		///  
		public static int getScore (int table_id)
		{
			if (Natives.Available ()) {
				int result = Natives.profileGetScore (table_id);

				return result;
			}
			#if UNITY_EDITOR || UNITY_STANDALONE_WIN
			return ProfileManagerUnity.getScore(table_id);
			#else
			return 0;
			#endif
		}

		/// <summary>
		/// Save current profile
		/// </summary>
		public static void save ()
		{
			Natives.profileSave ();
		}


		/// \brief Типы достурных соц. сетей
		/// 
		///
		/// Типы социалных сетей, поддерживаемый
		/// ProfileManager.
		public enum SocialNetwork {
			EXTERNAL_NETWORK_VKONTAKTE, ///<Соц сеть Вконтакте
			EXTERNAL_NETWORK_FACEBOOK,  ///<Соц сеть Фейсбук
			EXTERNAL_NETWORK_TWITTER,   ///<Соц сеть Твиттер
			EXTERNAL_NETWORK_MAILRU     ///<Соц сеть MailRu
		}

		/// Проверить поддерживается ли заданная соц. сеть
		/// \param ext_net Соц. сеть.
		/// \return \p true, если соц. сеть поддерживается, \p false в обратном случае.
		public static bool isExternalNetworkSupported (SocialNetwork ext_net)
		{
			return Natives.profileIsExternalNetworkSupported ((int)ext_net);
		}
			
		/// Проверить поддерживается ли открытие страницы на сайте разработчика
		/// \return \p true, если доступно, \p false в обратном случае
		public static bool isMoreGamesSupported ()
		{
			return Natives.profileIsMoreGamesSupported ();
		}

		public enum PurchaseStates
		{
			PURCHASE_STATE_PURCHASED,
			PURCHASE_STATE_CANCELED,
			PURCHASE_STATE_PURCHASING,
			PURCHASE_STATE_REFUNDED,
			PURCHASE_STATE_WAITING
		}

		public delegate void PurchaseStateDelegate(int priduct, PurchaseStates state, Dictionary<string, string> dict);

		internal delegate void PurchaseStateInternalDelegate(int priduct, int state, IntPtr keys, IntPtr Values, int count);

		private static PurchaseStateDelegate ExternalPurchaseCallBack = null;

		/**
	* Обработчик результатов покупки, вызываемый из нативного кода.
	* Извлекает данные из IntPtr и передает их зарегистрированной callback функции.
	*/
		[AOT.MonoPInvokeCallback(typeof(PurchaseStateInternalDelegate))]
		private static void InternalPurchaseDelegate(int priduct, int state, IntPtr keys, IntPtr values, int count)
		{
			Debug.Log("InternalPurchaseDelegate was challed!");
			if (ExternalPurchaseCallBack == null) {
				Debug.LogError("PurchaseStateDelegate in null!!! Is need to registerPurchaseCallback before!");
				return;
			}else
			if (count != 0) {
				string scoresString = Marshal.PtrToStringAnsi(keys);
				string[] keysString = scoresString.Split(new char[]{'`'});
				scoresString = Marshal.PtrToStringAnsi (values);
				string[] valuesString = scoresString.Split (new char[]{'`'});
				
				Dictionary<string, string> properties = new Dictionary<string, string> ();
				for (int j = 1; j < keysString.Length; j++)
					properties.Add (keysString[j], valuesString [j]);
				
				ExternalPurchaseCallBack (priduct, (PurchaseStates)state, properties);
				return;
			}
			else ExternalPurchaseCallBack (priduct, (PurchaseStates)state, null);
		}

		/// Функция регистрации обработчика завершения покупки.
		/// \param cb Функция \ref PurchaseStateDelegate, вызываемая для обработки завершения покупки.
		public static void registerPurchaseCallback(PurchaseStateDelegate cb)
		{
			Debug.Log("registerPurchaseCallback");
			ExternalPurchaseCallBack = cb;
            if (Natives.Available())
                Natives.profileRegisterPurchaseCallback(InternalPurchaseDelegate);
		}
		
		/// Покупка товара
		/// \param product ID товара из списка покупаемых.
		/// \param dict Словарь входных данных для покупки.
		/// \return \p true, если покупка запущена, \p false в обратном случае.
		public static bool purchaseProduct(int product, Dictionary<string, string> dict = null)
		{
            if (Natives.Available())
            {
				return Natives.profilePurchaseProduct(product, dict);
			}
			#if UNITY_EDITOR || UNITY_STANDALONE_WIN
			return ProfileManagerUnity.purchaseProduct(product);
			#else
			return false;
			#endif
		}
		
		/// Проверить поддерживается ли покупка
		/// \param product ID товара из списка покупаемых.
		/// \return \p true, если покупка доступна, \p false в обратном случае.
		public static bool isProductSupported(int product)
		{
			return Natives.profileIsProductSupported(product);
		}


		/// Получить количество товара после покупки
		/// \param product ID покупаемого товара.
		/// \return Количество итемов запрошенного типа.
		public static int getProductsCount(int product)
		{
			return Natives.profileGetProductsCount(product);
		}

		//  Achievements API

		/// Тип функции, вызываемой после показа таблицы ачивок.
		/// \param result Код завершения.
		public delegate void ShowAchievementsCallBack(int result);

		private static ShowAchievementsCallBack AchievementsCallBack = null;


		/// Функция регистрации обработчика вызова таблицы ачивок.
		/// \param cb Функция \ref ShowAchievementsCallBack, вызываемая при просмотре таблицы достижений.
		public static void RegisterShowAchievementsCallBack(ShowAchievementsCallBack cb)
		{
			AchievementsCallBack = cb;
		}

		//  Регистрация CallBack ачивок
		// -----------------------------
		
		public static void registerCallbacks()
		{
            if (Natives.Available())
            {
                Natives.RegisterOnGetScoresCallBack(InternalGetScoresCallBack);

                Natives.RegisterSubmitScoreCallBack(new SubmitScoreCallBack(InternalSubmitScoreCallBack));

                Natives.RegisterSyncAchievementsCallBack(new SynchAchievementsInternalCallBack(SynchAchievementsCB));

                Natives.profileRegisterLoadCallback(new LoadInternalDelegate(loadCallback));

                Natives.profileRegisterSaveCallback(new SaveInternalDelegate(saveCallback));

                Natives.profileRegisterLoadFromServerCallback(new LoadInternalDelegate(loadFromServerCallback));

                Natives.profileRegisterIsServerSaveExistsCallback(new BoolParamDelegate(isServerSaveExistsCallback));


				Natives.profileRegisterProductsInfoLoadedCallback(ProductsInfoLoadedFunc);

                Natives.profileRegisterNetworkLoginCallBack(SocialNetworkLoginCallback);
                
				Natives.profileRegisterNetworkLogoutCallBack(SocialNetworkLogoutCallback);

				Natives.profileRegisterFriendListCallBack(SocialFriedListCallback);

				Natives.RegisterShowAchievementsCallBack(internalShowAchievementsCallBack);

				Natives.nativeGetOffersCompletedRegisterCB(GetOffersCompletedCallback);

            }
		}

		[AOT.MonoPInvokeCallback(typeof(SynchAchievementsInternalCallBack))]
		private static void SynchAchievementsCB (int result, IntPtr id, IntPtr value, int count)
		{
			if (on_synch_achievements == null) return;
			Dictionary<int, int> achievements = new Dictionary<int, int>();

			int[] IDs = new int[count];
			int[] values = new int[count];
			Marshal.Copy (id, IDs, 0, count);
			Marshal.Copy (value, values, 0, count);
			for (int i = 0; i < count; i++)
				achievements.Add(IDs[i], values[i]);
			on_synch_achievements (result, achievements);
		}

		private static ProfileManager.GetOffersDelegate on_get_offers = null;

		public delegate void GetOffersDelegate(Offers[] offers);

		internal delegate void GetOffersInternalCallbackDelegate(int count, 
		                                                         IntPtr id, 
		                                                         IntPtr description, 
		                                                         IntPtr url, 
		                                                         IntPtr image, 
		                                                         IntPtr bonuses);

		[AOT.MonoPInvokeCallback(typeof(ProfileManager.GetOffersInternalCallbackDelegate))]
		private static void GetOffersCompletedCallback(int count, 
		                                               IntPtr id, 
		                                               IntPtr description, 
		                                               IntPtr url, 
		                                               IntPtr image, 
		                                               IntPtr bonuses)
		{
			Debug.Log ("GetOffersCompletedCallback count = " + count);
			if (on_get_offers == null) {
				Debug.Log ("Get Offers Callback is null");
				return;
			}

			IntPtr[] cid = new IntPtr[count];
			IntPtr[] cdescription = new IntPtr[count];
			IntPtr[] curl = new IntPtr[count];
			IntPtr[] cimage = new IntPtr[count];
			IntPtr[] cbonuses = new IntPtr[count];

			Marshal.Copy(id, cid, 0, count);
			Marshal.Copy(description, cdescription, 0, count);
			Marshal.Copy(url, curl, 0, count);
			Marshal.Copy(image, cimage, 0, count);
			Marshal.Copy(bonuses, cbonuses, 0, count);

			Offers[] offers = new Offers[count];
			for (int i = 0; i < count; i++) {
				Offers offer = new Offers();
				offer.id = Marshal.PtrToStringAnsi(cid[i]);
				offer.description = Marshal.PtrToStringAnsi(cdescription[i]);
				offer.url = Marshal.PtrToStringAnsi(curl[i]);
				offer.image = Marshal.PtrToStringAnsi(cimage[i]);
				string bonusesString = Marshal.PtrToStringAnsi(cbonuses[i]);
				string[] bonusesKeyValues = bonusesString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				offer.bonuses = new Dictionary<string, string>();
				foreach (var bv in bonusesKeyValues) {
					string[] kv = bv.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					if (kv.Length == 2) offer.bonuses.Add(kv[0], kv[1]);
				}
				offers[i] = offer;
			}

			on_get_offers(offers);
		}
		/// Функция регистрации обработчика получения акций от сервера
		/// \param cb Функция \ref GetOffersDelegate, вызываемая при получении акций.
		public static void RegisterGetOffersCallBack(ProfileManager.GetOffersDelegate cb)
		{
			on_get_offers = cb;
		}
	}
}
