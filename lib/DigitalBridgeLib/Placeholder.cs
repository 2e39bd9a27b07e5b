namespace WelroLio { }
