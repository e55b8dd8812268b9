namespace Gravity {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Gravity.Strings.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ControlPanelMediaLibrary {
            get {
                return ResourceManager.GetString("ControlPanelMediaLibrary", resourceCulture);
            }
        }
        
        public static string ControlPanelNext {
            get {
                return ResourceManager.GetString("ControlPanelNext", resourceCulture);
            }
        }
        
        public static string ControlPanelNormalPlay {
            get {
                return ResourceManager.GetString("ControlPanelNormalPlay", resourceCulture);
            }
        }
        
        public static string ControlPanelPause {
            get {
                return ResourceManager.GetString("ControlPanelPause", resourceCulture);
            }
        }
        
        public static string ControlPanelPlay {
            get {
                return ResourceManager.GetString("ControlPanelPlay", resourceCulture);
            }
        }
        
        public static string ControlPanelPrevious {
            get {
                return ResourceManager.GetString("ControlPanelPrevious", resourceCulture);
            }
        }
        
        public static string ControlPanelRepeatEnabled {
            get {
                return ResourceManager.GetString("ControlPanelRepeatEnabled", resourceCulture);
            }
        }
        
        public static string ControlPanelShuffleEnabled {
            get {
                return ResourceManager.GetString("ControlPanelShuffleEnabled", resourceCulture);
            }
        }
        
        public static string ControlPanelVisualizers {
            get {
                return ResourceManager.GetString("ControlPanelVisualizers", resourceCulture);
            }
        }
        
        public static string ControlPanelVolume {
            get {
                return ResourceManager.GetString("ControlPanelVolume", resourceCulture);
            }
        }
        
        public static string ControlsAccept {
            get {
                return ResourceManager.GetString("ControlsAccept", resourceCulture);
            }
        }
        
        public static string ControlsClose {
            get {
                return ResourceManager.GetString("ControlsClose", resourceCulture);
            }
        }
        
        public static string ControlsLibrary {
            get {
                return ResourceManager.GetString("ControlsLibrary", resourceCulture);
            }
        }
        
        public static string ControlsNext {
            get {
                return ResourceManager.GetString("ControlsNext", resourceCulture);
            }
        }
        
        public static string ControlsPause {
            get {
                return ResourceManager.GetString("ControlsPause", resourceCulture);
            }
        }
        
        public static string ControlsPrevious {
            get {
                return ResourceManager.GetString("ControlsPrevious", resourceCulture);
            }
        }
        
        public static string ControlsShuffleColors {
            get {
                return ResourceManager.GetString("ControlsShuffleColors", resourceCulture);
            }
        }
        
        public static string ControlsTitle {
            get {
                return ResourceManager.GetString("ControlsTitle", resourceCulture);
            }
        }
        
        public static string ControlsVisualiers {
            get {
                return ResourceManager.GetString("ControlsVisualiers", resourceCulture);
            }
        }
        
        public static string CreditsBrought {
            get {
                return ResourceManager.GetString("CreditsBrought", resourceCulture);
            }
        }
        
        public static string CreditsLead {
            get {
                return ResourceManager.GetString("CreditsLead", resourceCulture);
            }
        }
        
        public static string CreditsSpecialThanks {
            get {
                return ResourceManager.GetString("CreditsSpecialThanks", resourceCulture);
            }
        }
        
        public static string CreditsTitle {
            get {
                return ResourceManager.GetString("CreditsTitle", resourceCulture);
            }
        }
        
        public static string CreditsUI {
            get {
                return ResourceManager.GetString("CreditsUI", resourceCulture);
            }
        }
        
        public static string CurrentLocale {
            get {
                return ResourceManager.GetString("CurrentLocale", resourceCulture);
            }
        }
        
        public static string DialogAccept {
            get {
                return ResourceManager.GetString("DialogAccept", resourceCulture);
            }
        }
        
        public static string DialogBack {
            get {
                return ResourceManager.GetString("DialogBack", resourceCulture);
            }
        }
        
        public static string DialogClose {
            get {
                return ResourceManager.GetString("DialogClose", resourceCulture);
            }
        }
        
        public static string DialogNo {
            get {
                return ResourceManager.GetString("DialogNo", resourceCulture);
            }
        }
        
        public static string DialogYes {
            get {
                return ResourceManager.GetString("DialogYes", resourceCulture);
            }
        }
        
        public static string FeatureLockedPurchaseDesc {
            get {
                return ResourceManager.GetString("FeatureLockedPurchaseDesc", resourceCulture);
            }
        }
        
        public static string FeatureLockedPurchaseTitle {
            get {
                return ResourceManager.GetString("FeatureLockedPurchaseTitle", resourceCulture);
            }
        }
        
        public static string GameDescription {
            get {
                return ResourceManager.GetString("GameDescription", resourceCulture);
            }
        }
        
        public static string GameLoading {
            get {
                return ResourceManager.GetString("GameLoading", resourceCulture);
            }
        }
        
        public static string GameNotInControlDesc {
            get {
                return ResourceManager.GetString("GameNotInControlDesc", resourceCulture);
            }
        }
        
        public static string InfoSongNotFound {
            get {
                return ResourceManager.GetString("InfoSongNotFound", resourceCulture);
            }
        }
        
        public static string InvalidCharacters {
            get {
                return ResourceManager.GetString("InvalidCharacters", resourceCulture);
            }
        }

        public static string InvalidPurchaseDesc {
            get {
                return ResourceManager.GetString("InvalidPurchaseDesc", resourceCulture);
            }
        }
        
        public static string InvalidPurchasePrompt {
            get {
                return ResourceManager.GetString("InvalidPurchasePrompt", resourceCulture);
            }
        }
        
        public static string InvalidPurchaseTitle {
            get {
                return ResourceManager.GetString("InvalidPurchaseTitle", resourceCulture);
            }
        }
        
        public static string LabelOff {
            get {
                return ResourceManager.GetString("LabelOff", resourceCulture);
            }
        }
        
        public static string LabelOn {
            get {
                return ResourceManager.GetString("LabelOn", resourceCulture);
            }
        }
        
        public static string LoadingMediaMessage {
            get {
                return ResourceManager.GetString("LoadingMediaMessage", resourceCulture);
            }
        }
        
        public static string MediaAlbums {
            get {
                return ResourceManager.GetString("MediaAlbums", resourceCulture);
            }
        }
        
        public static string MediaAllAlbums {
            get {
                return ResourceManager.GetString("MediaAllAlbums", resourceCulture);
            }
        }
        
        public static string MediaAllArtists {
            get {
                return ResourceManager.GetString("MediaAllArtists", resourceCulture);
            }
        }
        
        public static string MediaAllGenres {
            get {
                return ResourceManager.GetString("MediaAllGenres", resourceCulture);
            }
        }
        
        public static string MediaAllMedia {
            get {
                return ResourceManager.GetString("MediaAllMedia", resourceCulture);
            }
        }
        
        public static string MediaAllPlaylists {
            get {
                return ResourceManager.GetString("MediaAllPlaylists", resourceCulture);
            }
        }
        
        public static string MediaAllSongs {
            get {
                return ResourceManager.GetString("MediaAllSongs", resourceCulture);
            }
        }
        
        public static string MediaArtist {
            get {
                return ResourceManager.GetString("MediaArtist", resourceCulture);
            }
        }
        
        public static string MediaArtists {
            get {
                return ResourceManager.GetString("MediaArtists", resourceCulture);
            }
        }
        
        public static string MediaBrowse {
            get {
                return ResourceManager.GetString("MediaBrowse", resourceCulture);
            }
        }
        
        public static string MediaGenres {
            get {
                return ResourceManager.GetString("MediaGenres", resourceCulture);
            }
        }
        
        public static string MediaHelpDesc1 {
            get {
                return ResourceManager.GetString("MediaHelpDesc1", resourceCulture);
            }
        }
        
        public static string MediaHelpDesc2 {
            get {
                return ResourceManager.GetString("MediaHelpDesc2", resourceCulture);
            }
        }
        
        public static string MediaHelpTitle {
            get {
                return ResourceManager.GetString("MediaHelpTitle", resourceCulture);
            }
        }
        
        public static string MediaNowPlaying {
            get {
                return ResourceManager.GetString("MediaNowPlaying", resourceCulture);
            }
        }
        
        public static string MediaPlay {
            get {
                return ResourceManager.GetString("MediaPlay", resourceCulture);
            }
        }
        
        public static string MediaPlayAll {
            get {
                return ResourceManager.GetString("MediaPlayAll", resourceCulture);
            }
        }
        
        public static string MediaPlayerActive {
            get {
                return ResourceManager.GetString("MediaPlayerActive", resourceCulture);
            }
        }
        
        public static string MediaPlaylists {
            get {
                return ResourceManager.GetString("MediaPlaylists", resourceCulture);
            }
        }
        
        public static string MediaReadingData {
            get {
                return ResourceManager.GetString("MediaReadingData", resourceCulture);
            }
        }
        
        public static string MediaSongs {
            get {
                return ResourceManager.GetString("MediaSongs", resourceCulture);
            }
        }
        
        public static string MediaUnknownAlbum {
            get {
                return ResourceManager.GetString("MediaUnknownAlbum", resourceCulture);
            }
        }
        
        public static string MediaUnknownArtist {
            get {
                return ResourceManager.GetString("MediaUnknownArtist", resourceCulture);
            }
        }
        
        public static string MediaUnknownGenre {
            get {
                return ResourceManager.GetString("MediaUnknownGenre", resourceCulture);
            }
        }
        
        public static string MediaUnknownPlaylist {
            get {
                return ResourceManager.GetString("MediaUnknownPlaylist", resourceCulture);
            }
        }
        
        public static string MediaUnknownSong {
            get {
                return ResourceManager.GetString("MediaUnknownSong", resourceCulture);
            }
        }
        
        public static string MenuColorShuffle {
            get {
                return ResourceManager.GetString("MenuColorShuffle", resourceCulture);
            }
        }
        
        public static string MenuControls {
            get {
                return ResourceManager.GetString("MenuControls", resourceCulture);
            }
        }
        
        public static string MenuCredits {
            get {
                return ResourceManager.GetString("MenuCredits", resourceCulture);
            }
        }
        
        public static string MenuMediaHelp {
            get {
                return ResourceManager.GetString("MenuMediaHelp", resourceCulture);
            }
        }
        
        public static string MenuMinute {
            get {
                return ResourceManager.GetString("MenuMinute", resourceCulture);
            }
        }
        
        public static string MenuMinutes {
            get {
                return ResourceManager.GetString("MenuMinutes", resourceCulture);
            }
        }
        
        public static string MenuOptions {
            get {
                return ResourceManager.GetString("MenuOptions", resourceCulture);
            }
        }
        
        public static string MenuQuit {
            get {
                return ResourceManager.GetString("MenuQuit", resourceCulture);
            }
        }
        
        public static string MenuResume {
            get {
                return ResourceManager.GetString("MenuResume", resourceCulture);
            }
        }
        
        public static string MenuRumbleOff {
            get {
                return ResourceManager.GetString("MenuRumbleOff", resourceCulture);
            }
        }
        
        public static string MenuRumbleOn {
            get {
                return ResourceManager.GetString("MenuRumbleOn", resourceCulture);
            }
        }
        
        public static string MenuSelectMediaSource {
            get {
                return ResourceManager.GetString("MenuSelectMediaSource", resourceCulture);
            }
        }
        
        public static string MenuShuffleOff {
            get {
                return ResourceManager.GetString("MenuShuffleOff", resourceCulture);
            }
        }
        
        public static string MenuUnlock {
            get {
                return ResourceManager.GetString("MenuUnlock", resourceCulture);
            }
        }
        
        public static string MenuVisShuffle {
            get {
                return ResourceManager.GetString("MenuVisShuffle", resourceCulture);
            }
        }
        
        public static string NoMusicFoundDesc {
            get {
                return ResourceManager.GetString("NoMusicFoundDesc", resourceCulture);
            }
        }
        
        public static string NoMusicFoundTitle {
            get {
                return ResourceManager.GetString("NoMusicFoundTitle", resourceCulture);
            }
        }
        
        public static string NoStorageDeviceDesc {
            get {
                return ResourceManager.GetString("NoStorageDeviceDesc", resourceCulture);
            }
        }
        
        public static string NoStorageDeviceTitle {
            get {
                return ResourceManager.GetString("NoStorageDeviceTitle", resourceCulture);
            }
        }
        
        public static string PCPromptDesc {
            get {
                return ResourceManager.GetString("PCPromptDesc", resourceCulture);
            }
        }
        
        public static string PCPromptTitle {
            get {
                return ResourceManager.GetString("PCPromptTitle", resourceCulture);
            }
        }
        
        public static string SelectMediaSourceDesc {
            get {
                return ResourceManager.GetString("SelectMediaSourceDesc", resourceCulture);
            }
        }

        public static string SelectMediaSourceTitle {
            get {
                return ResourceManager.GetString("SelectMediaSourceTitle", resourceCulture);
            }
        }
        
        public static string SourceUnavailable {
            get {
                return ResourceManager.GetString("SourceUnavailable", resourceCulture);
            }
        }
        
        public static string VisBurnBabyBurn {
            get {
                return ResourceManager.GetString("VisBurnBabyBurn", resourceCulture);
            }
        }
        
        public static string VisColor {
            get {
                return ResourceManager.GetString("VisColor", resourceCulture);
            }
        }
        
        public static string VisColor1 {
            get {
                return ResourceManager.GetString("VisColor1", resourceCulture);
            }
        }
        
        public static string VisColor2 {
            get {
                return ResourceManager.GetString("VisColor2", resourceCulture);
            }
        }
        
        public static string VisColor3 {
            get {
                return ResourceManager.GetString("VisColor3", resourceCulture);
            }
        }
        
        public static string VisEqualizer {
            get {
                return ResourceManager.GetString("VisEqualizer", resourceCulture);
            }
        }
        
        public static string VisFrameChangeOption {
            get {
                return ResourceManager.GetString("VisFrameChangeOption", resourceCulture);
            }
        }

        public static string VisFrameClose {
            get {
                return ResourceManager.GetString("VisFrameClose", resourceCulture);
            }
        }

        public static string VisFrameDefaults {
            get {
                return ResourceManager.GetString("VisFrameDefaults", resourceCulture);
            }
        }
        
        public static string VisGhost {
            get {
                return ResourceManager.GetString("VisGhost", resourceCulture);
            }
        }
        
        public static string VisGravityStrength {
            get {
                return ResourceManager.GetString("VisGravityStrength", resourceCulture);
            }
        }
        
        public static string VisGravityWells {
            get {
                return ResourceManager.GetString("VisGravityWells", resourceCulture);
            }
        }
        
        public static string VisHighColor {
            get {
                return ResourceManager.GetString("VisHighColor", resourceCulture);
            }
        }
        
        public static string VisHighRangeColor {
            get {
                return ResourceManager.GetString("VisHighRangeColor", resourceCulture);
            }
        }
        
        public static string VisInverseSymmetry {
            get {
                return ResourceManager.GetString("VisInverseSymmetry", resourceCulture);
            }
        }
        
        public static string VisKaleidoscope {
            get {
                return ResourceManager.GetString("VisKaleidoscope", resourceCulture);
            }
        }
        
        public static string VisLowColor {
            get {
                return ResourceManager.GetString("VisLowColor", resourceCulture);
            }
        }
        
        public static string VisLowRangeColor {
            get {
                return ResourceManager.GetString("VisLowRangeColor", resourceCulture);
            }
        }
        
        public static string VisMidColor {
            get {
                return ResourceManager.GetString("VisMidColor", resourceCulture);
            }
        }
        
        public static string VisMidRangeColor {
            get {
                return ResourceManager.GetString("VisMidRangeColor", resourceCulture);
            }
        }
        
        public static string VisParticles {
            get {
                return ResourceManager.GetString("VisParticles", resourceCulture);
            }
        }
        
        public static string VisPieceHeight {
            get {
                return ResourceManager.GetString("VisPieceHeight", resourceCulture);
            }
        }
        
        public static string VisPieceWidth {
            get {
                return ResourceManager.GetString("VisPieceWidth", resourceCulture);
            }
        }
        
        public static string VisReflectionOpacity {
            get {
                return ResourceManager.GetString("VisReflectionOpacity", resourceCulture);
            }
        }
        
        public static string VisSmoothing {
            get {
                return ResourceManager.GetString("VisSmoothing", resourceCulture);
            }
        }
        
        public static string VisSpheres {
            get {
                return ResourceManager.GetString("VisSpheres", resourceCulture);
            }
        }
        
        public static string VisStarsAndStripes {
            get {
                return ResourceManager.GetString("VisStarsAndStripes", resourceCulture);
            }
        }
        
        public static string VisSymmetry {
            get {
                return ResourceManager.GetString("VisSymmetry", resourceCulture);
            }
        }
        
        public static string VisTankWars {
            get {
                return ResourceManager.GetString("VisTankWars", resourceCulture);
            }
        }
        
        public static string VisWheel {
            get {
                return ResourceManager.GetString("VisWheel", resourceCulture);
            }
        }
        
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        public static string XboxMediaSource {
            get {
                return ResourceManager.GetString("XboxMediaSource", resourceCulture);
            }
        }
    }
}
