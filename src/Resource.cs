#pragma warning disable 1591

namespace NovaSmartPhone.Android
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public class Color
		{
			
			public const int btn_custom_colors = 2130968577;
			
			public const int semitransparentnova = 2130968576;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public class Drawable
		{
			
			public const int appbar_bonbi_rest = 2130837504;
			
			public const int appbar_fin_rest = 2130837505;
			
			public const int appbar_info_rest = 2130837506;
			
			public const int appbar_questionmark_rest = 2130837507;
			
			public const int appbar_repasar_rest = 2130837508;
			
			public const int appbar_resumen_rest = 2130837509;
			
			public const int battery50 = 2130837510;
			
			public const int boton_buena = 2130837511;
			
			public const int boton_check_rest = 2130837512;
			
			public const int boton_correcta = 2130837513;
			
			public const int boton_errada = 2130837514;
			
			public const int boton_examen = 2130837515;
			
			public const int BotonPeqAprobado = 2130837558;
			
			public const int BotonPeqErrores = 2130837559;
			
			public const int btn_azul = 2130837516;
			
			public const int btn_buena = 2130837517;
			
			public const int btn_correcta = 2130837518;
			
			public const int btn_custom = 2130837519;
			
			public const int btn_errada = 2130837520;
			
			public const int btn_examen = 2130837521;
			
			public const int btn_gris = 2130837522;
			
			public const int btn_rojo = 2130837523;
			
			public const int btn_verde = 2130837524;
			
			public const int btn_wp = 2130837525;
			
			public const int btn_wp_dis = 2130837526;
			
			public const int btn_wp_pres = 2130837527;
			
			public const int carpeta = 2130837528;
			
			public const int check_on = 2130837529;
			
			public const int check_on_disable = 2130837530;
			
			public const int customshape = 2130837531;
			
			public const int etrasa = 2130837532;
			
			public const int facebook = 2130837533;
			
			public const int fondo_azul = 2130837534;
			
			public const int fondo_clave_inicio = 2130837535;
			
			public const int fondo_naranja = 2130837536;
			
			public const int fondo_titulo = 2130837537;
			
			public const int green_light = 2130837538;
			
			public const int Icon = 2130837539;
			
			public const int icon = 2130837560;
			
			public const int ImgSelectorIdioma = 2130837561;
			
			public const int nova_smartphone = 2130837540;
			
			public const int nova_smartphone_2 = 2130837541;
			
			public const int nova_smartphone_2_pa = 2130837542;
			
			public const int nova_smartphone_pa = 2130837543;
			
			public const int on = 2130837562;
			
			public const int onoff = 2130837563;
			
			public const int panoramabackground = 2130837544;
			
			public const int pantalla_clave_inicio = 2130837545;
			
			public const int pregunta_con = 2130837564;
			
			public const int pregunta_sin = 2130837565;
			
			public const int PreguntaCbuenSel = 2130837566;
			
			public const int PreguntaCmalSel = 2130837567;
			
			public const int PreguntaCmedioSel = 2130837568;
			
			public const int PreguntaNormalFondo = 2130837569;
			
			public const int rectangle_azul = 2130837546;
			
			public const int rectangle_gris = 2130837547;
			
			public const int rectangle_rojo = 2130837548;
			
			public const int rectangle_verde = 2130837549;
			
			public const int red_light = 2130837550;
			
			public const int share = 2130837551;
			
			public const int smoothbutton = 2130837570;
			
			public const int smoothbutton_no_se = 2130837571;
			
			public const int smoothbutton_ok = 2130837572;
			
			public const int smoothbutton_se = 2130837573;
			
			public const int smoothbutton_se_select = 2130837574;
			
			public const int splashscreenimage = 2130837552;
			
			public const int splashscreenimageland = 2130837553;
			
			public const int stats = 2130837554;
			
			public const int tuenti = 2130837555;
			
			public const int twitter = 2130837556;
			
			public const int yellow_light = 2130837557;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public class Id
		{
			
			public const int Acertadas = 2131165279;
			
			public const int Aprobado = 2131165313;
			
			public const int AyuAleatorias = 2131165228;
			
			public const int AyuAyuda = 2131165195;
			
			public const int AyuColeccion = 2131165231;
			
			public const int AyuComprar = 2131165252;
			
			public const int AyuConexion = 2131165225;
			
			public const int AyuDescarga = 2131165257;
			
			public const int AyuErrores = 2131165234;
			
			public const int AyuExamen = 2131165197;
			
			public const int AyuPrueba = 2131165250;
			
			public const int AyuRegistrar = 2131165254;
			
			public const int AyuRepaso = 2131165238;
			
			public const int BtlCompartir = 2131165240;
			
			public const int BtlEstadistica = 2131165246;
			
			public const int BtlFacebook = 2131165242;
			
			public const int BtlTwitter = 2131165244;
			
			public const int BtnAleatorias = 2131165227;
			
			public const int BtnAutoescuela = 2131165207;
			
			public const int BtnAyuda = 2131165194;
			
			public const int BtnAyudaPregunta = 2131165307;
			
			public const int BtnColeccion = 2131165230;
			
			public const int BtnComprar = 2131165251;
			
			public const int BtnContactar = 2131165274;
			
			public const int BtnDescarga = 2131165256;
			
			public const int BtnErrores = 2131165233;
			
			public const int BtnExamen = 2131165196;
			
			public const int BtnFinalizar = 2131165290;
			
			public const int BtnIndependiente = 2131165209;
			
			public const int BtnOnOff = 2131165222;
			
			public const int BtnPrueba = 2131165249;
			
			public const int BtnRegistrar = 2131165253;
			
			public const int BtnRepasar = 2131165289;
			
			public const int BtnRepaso = 2131165237;
			
			public const int BtnResumen = 2131165306;
			
			public const int BtnWeb = 2131165275;
			
			public const int Button01 = 2131165302;
			
			public const int Button02 = 2131165300;
			
			public const int Button03 = 2131165304;
			
			public const int Container = 2131165314;
			
			public const int EditTextAE = 2131165202;
			
			public const int EditTextPassword = 2131165206;
			
			public const int EditTextPassword2 = 2131165210;
			
			public const int EditTextUsuario = 2131165204;
			
			public const int Falladas = 2131165281;
			
			public const int FrameBotones = 2131165219;
			
			public const int FrameLayout1 = 2131165212;
			
			public const int FuenteTextoG = 2131165315;
			
			public const int FuenteTextoM = 2131165316;
			
			public const int FuenteTextoP = 2131165317;
			
			public const int ImageCompartir = 2131165241;
			
			public const int ImageView02 = 2131165245;
			
			public const int ImageView03 = 2131165243;
			
			public const int ImgOnOff = 2131165223;
			
			public const int Label1 = 2131165318;
			
			public const int Label2 = 2131165319;
			
			public const int LayClave = 2131165200;
			
			public const int LayPrincipal = 2131165199;
			
			public const int LayoutBotones = 2131165320;
			
			public const int LayoutLeyenda = 2131165285;
			
			public const int LayoutPreguntas = 2131165287;
			
			public const int LayoutResultado = 2131165277;
			
			public const int Licencia = 2131165255;
			
			public const int LinearLayout01 = 2131165266;
			
			public const int LinearLayoutAcerca = 2131165270;
			
			public const int LinearLayoutConfig = 2131165261;
			
			public const int LinearLayoutLicencia = 2131165248;
			
			public const int LinearLayoutPregunta = 2131165297;
			
			public const int LinearLayout_adview = 2131165186;
			
			public const int ListView1 = 2131165321;
			
			public const int MainLayout = 2131165211;
			
			public const int NoContestadas = 2131165283;
			
			public const int PuntAprobar = 2131165282;
			
			public const int PuntConseguida = 2131165284;
			
			public const int RelativeLayout1 = 2131165294;
			
			public const int RelativeLayout_adview = 2131165184;
			
			public const int Resultado = 2131165278;
			
			public const int SCAyuda = 2131165322;
			
			public const int ScrollPreguntas = 2131165286;
			
			public const int ScrollViewAyuda = 2131165189;
			
			public const int TableLayout1 = 2131165272;
			
			public const int TamImagen1 = 2131165263;
			
			public const int TamImagen2 = 2131165264;
			
			public const int TamImagen3 = 2131165265;
			
			public const int TamLetra1 = 2131165267;
			
			public const int TamLetra2 = 2131165268;
			
			public const int TamLetra3 = 2131165269;
			
			public const int TamanoImageG = 2131165323;
			
			public const int TamanoImageM = 2131165324;
			
			public const int TamanoImageP = 2131165325;
			
			public const int TextOnOff = 2131165224;
			
			public const int TextView01 = 2131165303;
			
			public const int TextView02 = 2131165301;
			
			public const int TextView03 = 2131165305;
			
			public const int TextView04 = 2131165326;
			
			public const int TextView05 = 2131165327;
			
			public const int TextView06 = 2131165328;
			
			public const int TextViewAE = 2131165201;
			
			public const int TextViewLibro = 2131165192;
			
			public const int TextViewLogin = 2131165208;
			
			public const int TextViewModoConexion = 2131165221;
			
			public const int TextViewPagina = 2131165191;
			
			public const int TextViewPregunta = 2131165295;
			
			public const int TextViewTiempo = 2131165292;
			
			public const int TextViewUsuario = 2131165203;
			
			public const int TextoDescarga = 2131165260;
			
			public const int TextoDescargando = 2131165258;
			
			public const int Tiempo = 2131165280;
			
			public const int TituloMenu = 2131165276;
			
			public const int ayuComprar = 2131165329;
			
			public const int ayuPrueba = 2131165330;
			
			public const int btlCompartir = 2131165331;
			
			public const int btlEstadistica = 2131165332;
			
			public const int btlFacebook = 2131165333;
			
			public const int btlOnOff = 2131165334;
			
			public const int btlTwitter = 2131165335;
			
			public const int btnAutoescuela = 2131165336;
			
			public const int btnComprar = 2131165337;
			
			public const int btnFinalizar = 2131165338;
			
			public const int btnIndependiente = 2131165339;
			
			public const int btnPrueba = 2131165340;
			
			public const int btnRepasar = 2131165341;
			
			public const int buttonHelpTestAyuda = 2131165342;
			
			public const int buttonHelpTestExamen = 2131165343;
			
			public const int buttonTestAyuda = 2131165344;
			
			public const int buttonTestExamen = 2131165345;
			
			public const int horizontalScroll = 2131165293;
			
			public const int horizontalScrollViewFondo = 2131165213;
			
			public const int horizontalScrollViewPrincipal = 2131165188;
			
			public const int horizontalScrollViewTitulo = 2131165215;
			
			public const int image = 2131165311;
			
			public const int imageItemPrueba = 2131165198;
			
			public const int imageOnOff = 2131165346;
			
			public const int imagePanoramico = 2131165347;
			
			public const int imagePregunta = 2131165298;
			
			public const int imagePrueba = 2131165348;
			
			public const int imageView1 = 2131165349;
			
			public const int imageView4 = 2131165247;
			
			public const int imagenFondo = 2131165185;
			
			public const int label1 = 2131165350;
			
			public const int label2 = 2131165351;
			
			public const int layoutBotones = 2131165288;
			
			public const int layout_Ayudas = 2131165352;
			
			public const int layout_Main = 2131165353;
			
			public const int licencia = 2131165354;
			
			public const int linearLayout2 = 2131165262;
			
			public const int linearLayout3 = 2131165271;
			
			public const int linearLayout4 = 2131165220;
			
			public const int linearLayout5 = 2131165226;
			
			public const int linearLayout6 = 2131165229;
			
			public const int linearLayout7 = 2131165232;
			
			public const int linearLayout8 = 2131165236;
			
			public const int linearLayoutBotones = 2131165218;
			
			public const int linearLayoutPrincipal = 2131165217;
			
			public const int listView1 = 2131165291;
			
			public const int listViewSelectorEspecificoPrimerNivelComprarPrueba = 2131165355;
			
			public const int ll = 2131165356;
			
			public const int nErrores = 2131165235;
			
			public const int nova_smartphone_pa = 2131165216;
			
			public const int panorama = 2131165357;
			
			public const int panoramabackground = 2131165214;
			
			public const int progressDescarga = 2131165259;
			
			public const int rlMain = 2131165358;
			
			public const int scrollView1 = 2131165296;
			
			public const int svImagen = 2131165359;
			
			public const int svTitulo = 2131165360;
			
			public const int tableRow1 = 2131165273;
			
			public const int tableRow2 = 2131165239;
			
			public const int text = 2131165312;
			
			public const int textItemDescipcion = 2131165309;
			
			public const int textItemPrueba = 2131165308;
			
			public const int textOnOff = 2131165361;
			
			public const int textTituloFormBotonesSelector = 2131165362;
			
			public const int textTituloFormComprarPrueba = 2131165363;
			
			public const int textView1 = 2131165299;
			
			public const int textViewAyuda = 2131165190;
			
			public const int textViewLibro = 2131165364;
			
			public const int textViewNombre = 2131165365;
			
			public const int textViewPagina = 2131165366;
			
			public const int textViewPassword = 2131165205;
			
			public const int textViewResultado = 2131165367;
			
			public const int textViewTitulo = 2131165193;
			
			public const int textViewTitulo2 = 2131165187;
			
			public const int textoDescarga = 2131165368;
			
			public const int textoDescargando = 2131165369;
			
			public const int tituloMenu = 2131165370;
			
			public const int toast_layout_root = 2131165310;
			
			public const int txtAutoescuela = 2131165371;
			
			public const int txtDescripcionAutoescuela = 2131165372;
			
			public const int txtPassword = 2131165373;
			
			public const int txtPassword2 = 2131165374;
			
			public const int txtUsuario = 2131165375;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public class Layout
		{
			
			public const int FormAyuda = 2130903040;
			
			public const int FormBotonesSelector = 2130903041;
			
			public const int FormComprarPrueba = 2130903053;
			
			public const int FormLogin = 2130903042;
			
			public const int FormLoginCambiarContra = 2130903043;
			
			public const int FormMain = 2130903044;
			
			public const int FormPregunta = 2130903054;
			
			public const int FormResumen = 2130903045;
			
			public const int FormSeleccionPrueba = 2130903046;
			
			public const int FormSelector = 2130903047;
			
			public const int FormTest = 2130903048;
			
			public const int ItemPrueba = 2130903049;
			
			public const int ItemSelector = 2130903050;
			
			public const int ItemSubSelector = 2130903051;
			
			public const int Login = 2130903055;
			
			public const int LoginCambiarContra = 2130903056;
			
			public const int NovaToast = 2130903052;
			
			public const int SelectorList = 2130903057;
			
			public const int formcomprarprueba = 2130903058;
			
			public const int formmain = 2130903059;
			
			public const int formseleccionprueba = 2130903060;
			
			public const int listadoitem1 = 2130903061;
			
			public const int toast_layout = 2130903062;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class String
		{
			
			public const int ApplicationName = 2131034113;
			
			public const int Hello = 2131034112;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public class Style
		{
			
			public const int Button = 2131099650;
			
			public const int CustomButton = 2131099652;
			
			public const int ImageButton = 2131099651;
			
			public const int Theme_Defecto = 2131099649;
			
			public const int Theme_Splash = 2131099648;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
