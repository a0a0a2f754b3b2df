<?xml version="1.0" encoding="utf-8"?>
<!--
	Turns the DocBook article of a build (output.xml) into the files of the compiled help.

	Help1Output splits the result at lines that start (at column 0) with
	<DIV class="snip">name</DIV>, so the output starts with a marker and every later marker
	follows a line feed. The first .html snippet is the default topic. Snippets: overview.html
	(cover and overview), one page per topic section named after its xml:id, the contents file
	techwriter.hhc and the index techwriter.hhk (HTML Help sitemap format, keywords from
	info/keywordset/keyword). Pages refer to the style sheets, the tab images and the build's
	images by bare file name: they are all compiled beside the pages.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:d="http://docbook.org/ns/docbook"
	xmlns:xlink="http://www.w3.org/1999/xlink"
	exclude-result-prefixes="d xlink">

	<xsl:output method="html" indent="no" encoding="us-ascii"/>

	<xsl:strip-space elements="d:article d:info d:cover d:section d:informaltable d:thead d:tbody d:tr d:itemizedlist d:orderedlist d:variablelist d:varlistentry d:simplelist d:mediaobject d:imageobject d:keywordset"/>

	<xsl:param name="license" select="'full'"/>
	<xsl:param name="overviewText" select="'Overview'"/>

	<xsl:variable name="default" select="'overview.html'"/>

	<!-- Characters that may not appear in a page name or a fragment, and what replaces them. -->
	<xsl:variable name="unsafe">&#9;&#10;&#13; "#%&amp;'*/:;&lt;&gt;?\|</xsl:variable>
	<xsl:variable name="safe">__________________</xsl:variable>

	<xsl:variable name="title" select="string(/d:article/d:title)"/>
	<xsl:variable name="topics" select="//d:section[@role = 'topic']"/>
	<xsl:variable name="keywords" select="//d:info/d:keywordset/d:keyword[normalize-space()]"/>
	<xsl:variable name="pageCount" select="1 + count($topics)"/>

	<xsl:key name="id" match="*[@xml:id]" use="@xml:id"/>
	<xsl:key name="keyword" match="d:keyword" use="normalize-space()"/>

	<!-- **************************************************
	     Snippets
	     ************************************************** -->

	<xsl:template match="/">
		<DIV class="snip"><xsl:value-of select="$default"/></DIV>
		<xsl:apply-templates select="d:article" mode="page"/>
		<xsl:for-each select="$topics">
			<xsl:text>&#10;</xsl:text>
			<DIV class="snip"><xsl:apply-templates select="." mode="file"/></DIV>
			<xsl:apply-templates select="." mode="page">
				<xsl:with-param name="number" select="position() + 1"/>
			</xsl:apply-templates>
		</xsl:for-each>
		<xsl:text>&#10;</xsl:text>
		<DIV class="snip">techwriter.hhc</DIV>
		<xsl:call-template name="contents"/>
		<xsl:text>&#10;</xsl:text>
		<DIV class="snip">techwriter.hhk</DIV>
		<xsl:call-template name="index"/>
	</xsl:template>

	<!-- **************************************************
	     Contents and index (sitemap files)
	     ************************************************** -->

	<xsl:template name="contents">
		<HTML>
			<HEAD></HEAD>
			<BODY>
				<OBJECT type="text/site properties">
					<param name="ImageType" value="Folder"/>
				</OBJECT>
				<UL>
					<xsl:call-template name="sitemap">
						<xsl:with-param name="name">
							<xsl:choose>
								<xsl:when test="/d:article/d:section[@role = 'inline']">
									<xsl:value-of select="$overviewText"/>
								</xsl:when>
								<xsl:otherwise>
									<xsl:value-of select="$title"/>
								</xsl:otherwise>
							</xsl:choose>
						</xsl:with-param>
						<xsl:with-param name="local" select="$default"/>
					</xsl:call-template>
					<xsl:apply-templates select="/d:article/d:section[@role = 'topic']" mode="contents"/>
				</UL>
			</BODY>
		</HTML>
	</xsl:template>

	<xsl:template match="d:section" mode="contents">
		<xsl:call-template name="sitemap">
			<xsl:with-param name="name">
				<xsl:apply-templates select="." mode="label"/>
			</xsl:with-param>
			<xsl:with-param name="local">
				<xsl:apply-templates select="." mode="file"/>
			</xsl:with-param>
		</xsl:call-template>
		<xsl:if test="d:section[@role = 'topic']">
			<UL>
				<xsl:apply-templates select="d:section[@role = 'topic']" mode="contents"/>
			</UL>
		</xsl:if>
	</xsl:template>

	<xsl:template name="sitemap">
		<xsl:param name="name"/>
		<xsl:param name="local"/>
		<LI>
			<OBJECT type="text/sitemap">
				<param name="Name" value="{$name}"/>
				<param name="Local" value="{$local}"/>
			</OBJECT>
		</LI>
	</xsl:template>

	<!-- One entry per keyword, naming every topic that has it. -->
	<xsl:template name="index">
		<HTML>
			<HEAD></HEAD>
			<BODY>
				<UL>
					<xsl:for-each select="$keywords[generate-id() = generate-id(key('keyword', normalize-space())[1])]">
						<xsl:sort select="normalize-space()"/>
						<LI>
							<OBJECT type="text/sitemap">
								<param name="Name" value="{normalize-space()}"/>
								<xsl:for-each select="key('keyword', normalize-space())">
									<xsl:variable name="topic" select="ancestor::d:section[@role = 'topic'][1]"/>
									<xsl:choose>
										<xsl:when test="$topic">
											<param name="Name" value="{$topic/d:title}"/>
											<param name="Local">
												<xsl:attribute name="value"><xsl:apply-templates select="$topic" mode="file"/></xsl:attribute>
											</param>
										</xsl:when>
										<xsl:otherwise>
											<param name="Name" value="{$title}"/>
											<param name="Local" value="{$default}"/>
										</xsl:otherwise>
									</xsl:choose>
								</xsl:for-each>
							</OBJECT>
						</LI>
					</xsl:for-each>
				</UL>
			</BODY>
		</HTML>
	</xsl:template>

	<!-- The short title where the topic has one. -->
	<xsl:template match="d:section" mode="label">
		<xsl:choose>
			<xsl:when test="normalize-space(d:titleabbrev)">
				<xsl:value-of select="d:titleabbrev"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="d:title"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- **************************************************
	     Page names and link targets
	     ************************************************** -->

	<xsl:template match="d:section" mode="file">
		<xsl:choose>
			<xsl:when test="@xml:id">
				<xsl:value-of select="concat(translate(@xml:id, $unsafe, $safe), '.html')"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="concat('topic-', generate-id(), '.html')"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- page.html#id of the page that holds an element with an xml:id. -->
	<xsl:template match="*" mode="href">
		<xsl:variable name="topic" select="ancestor-or-self::d:section[@role = 'topic'][1]"/>
		<xsl:choose>
			<xsl:when test="$topic">
				<xsl:apply-templates select="$topic" mode="file"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="$default"/>
			</xsl:otherwise>
		</xsl:choose>
		<xsl:value-of select="concat('#', translate(@xml:id, $unsafe, $safe))"/>
	</xsl:template>

	<xsl:template match="@xml:id" mode="id">
		<xsl:attribute name="id">
			<xsl:value-of select="translate(., $unsafe, $safe)"/>
		</xsl:attribute>
	</xsl:template>

	<!-- **************************************************
	     Pages
	     ************************************************** -->

	<xsl:template match="d:article" mode="page">
		<html>
			<head>
				<title><xsl:value-of select="$title"/></title>
				<link rel="stylesheet" type="text/css" href="Help1Styles.css"/>
				<link rel="stylesheet" type="text/css" href="GeneratedStyles.css"/>
			</head>
			<xsl:call-template name="body">
				<xsl:with-param name="number" select="1"/>
				<xsl:with-param name="content">
					<xsl:apply-templates select="d:info/d:cover"/>
					<xsl:if test="d:section[@role = 'inline']">
						<h1 class="heading1"><xsl:value-of select="$overviewText"/></h1>
						<xsl:apply-templates select="d:section[@role = 'inline']"/>
					</xsl:if>
				</xsl:with-param>
			</xsl:call-template>
		</html>
	</xsl:template>

	<xsl:template match="d:section" mode="page">
		<xsl:param name="number"/>
		<html>
			<head>
				<title><xsl:value-of select="d:title"/></title>
				<link rel="stylesheet" type="text/css" href="Help1Styles.css"/>
				<link rel="stylesheet" type="text/css" href="GeneratedStyles.css"/>
			</head>
			<xsl:call-template name="body">
				<xsl:with-param name="number" select="$number"/>
				<xsl:with-param name="content">
					<h1 class="heading1">
						<xsl:apply-templates select="@xml:id" mode="id"/>
						<xsl:apply-templates select="d:title/node()"/>
					</h1>
					<xsl:apply-templates select="node()[not(self::d:title or self::d:titleabbrev or self::d:info or self::d:section[@role = 'topic'])]"/>
				</xsl:with-param>
			</xsl:call-template>
		</html>
	</xsl:template>

	<!-- The body of a page: header, content, trial notice, footer; the watermark behind it in a
	     trial. -->
	<xsl:template name="body">
		<xsl:param name="number"/>
		<xsl:param name="content"/>
		<body>
			<div class="toptab"><img src="TopTab.gif" alt=""/></div>
			<div class="page">
				<xsl:if test="$license = 'trial'">
					<xsl:attribute name="style">background-image: url('watermark.png')</xsl:attribute>
				</xsl:if>
				<xsl:call-template name="header-footer">
					<xsl:with-param name="role" select="'header'"/>
					<xsl:with-param name="number" select="$number"/>
				</xsl:call-template>
				<xsl:copy-of select="$content"/>
				<xsl:if test="$license = 'trial'">
					<div class="trial">
						<h5 class="subheading">Notice</h5>
						<p>This document was created with the trial version of TechWriter.  This notice is removed once a valid license is purchased.  Visit www.jaltetor.example for purchase options.</p>
					</div>
				</xsl:if>
				<xsl:call-template name="header-footer">
					<xsl:with-param name="role" select="'footer'"/>
					<xsl:with-param name="number" select="$number"/>
				</xsl:call-template>
			</div>
			<div class="bottomtab"><img src="BottomTab.gif" alt=""/></div>
		</body>
	</xsl:template>

	<!-- The header or footer annotations as a three-column row; nothing when all are empty. -->
	<xsl:template name="header-footer">
		<xsl:param name="role"/>
		<xsl:param name="number"/>
		<xsl:variable name="parts" select="/d:article/d:info/d:annotation[starts-with(@role, concat($role, '-'))]"/>
		<xsl:if test="$parts[* or processing-instruction() or normalize-space()]">
			<table class="{$role}" width="100%" cellspacing="0" cellpadding="0">
				<tr>
					<td align="left" width="34%">
						<xsl:apply-templates select="$parts[@role = concat($role, '-left')]/node()">
							<xsl:with-param name="page" select="$number"/>
						</xsl:apply-templates>
					</td>
					<td align="center" width="33%">
						<xsl:apply-templates select="$parts[@role = concat($role, '-center')]/node()">
							<xsl:with-param name="page" select="$number"/>
						</xsl:apply-templates>
					</td>
					<td align="right" width="33%">
						<xsl:apply-templates select="$parts[@role = concat($role, '-right')]/node()">
							<xsl:with-param name="page" select="$number"/>
						</xsl:apply-templates>
					</td>
				</tr>
			</table>
		</xsl:if>
	</xsl:template>

	<!-- **************************************************
	     Blocks
	     ************************************************** -->

	<xsl:template match="d:title | d:titleabbrev | d:info"/>

	<xsl:template match="d:cover">
		<div class="cover">
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template match="d:section">
		<div class="section">
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:if test="d:title">
				<h5 class="subheading"><xsl:apply-templates select="d:title/node()"/></h5>
			</xsl:if>
			<xsl:apply-templates select="node()[not(self::d:title)]"/>
		</div>
	</xsl:template>

	<xsl:template match="d:para">
		<xsl:param name="page"/>
		<xsl:if test="not(@class = 'injected') or node()">
			<p>
				<xsl:apply-templates select="@xml:id" mode="id"/>
				<xsl:if test="@role = 'center' or @role = 'right'">
					<xsl:attribute name="style">text-align: <xsl:value-of select="@role"/></xsl:attribute>
				</xsl:if>
				<xsl:apply-templates>
					<xsl:with-param name="page" select="$page"/>
				</xsl:apply-templates>
			</p>
		</xsl:if>
	</xsl:template>

	<xsl:template match="d:bridgehead">
		<xsl:param name="page"/>
		<xsl:variable name="level" select="substring-after(@renderas, 'sect')"/>
		<xsl:choose>
			<xsl:when test="$level = '1' or $level = '2' or $level = '3' or $level = '4'">
				<xsl:element name="h{$level}">
					<xsl:attribute name="class">heading<xsl:value-of select="$level"/></xsl:attribute>
					<xsl:apply-templates select="@xml:id" mode="id"/>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</xsl:element>
			</xsl:when>
			<xsl:when test="@renderas = 'other'">
				<p class="title">
					<xsl:apply-templates select="@xml:id" mode="id"/>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</p>
			</xsl:when>
			<xsl:otherwise>
				<h5 class="subheading">
					<xsl:apply-templates select="@xml:id" mode="id"/>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</h5>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:programlisting">
		<pre class="codelisting"><xsl:apply-templates/></pre>
	</xsl:template>

	<!-- A missing description: a paragraph of its own at block level, marked text in a line. -->
	<xsl:template match="d:errortext">
		<xsl:choose>
			<xsl:when test="parent::d:section or parent::d:td or parent::d:listitem">
				<p class="error"><xsl:apply-templates/></p>
			</xsl:when>
			<xsl:otherwise>
				<span class="error"><xsl:apply-templates/></span>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:itemizedlist">
		<ul>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:apply-templates select="d:listitem"/>
		</ul>
	</xsl:template>

	<xsl:template match="d:orderedlist">
		<ol>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:choose>
				<xsl:when test="@numeration = 'upperalpha'"><xsl:attribute name="type">A</xsl:attribute></xsl:when>
				<xsl:when test="@numeration = 'loweralpha'"><xsl:attribute name="type">a</xsl:attribute></xsl:when>
				<xsl:when test="@numeration = 'upperroman'"><xsl:attribute name="type">I</xsl:attribute></xsl:when>
				<xsl:when test="@numeration = 'lowerroman'"><xsl:attribute name="type">i</xsl:attribute></xsl:when>
			</xsl:choose>
			<xsl:if test="@startingnumber">
				<xsl:attribute name="start"><xsl:value-of select="@startingnumber"/></xsl:attribute>
			</xsl:if>
			<xsl:apply-templates select="d:listitem"/>
		</ol>
	</xsl:template>

	<!-- List items may hold text and links directly as well as blocks. -->
	<xsl:template match="d:listitem">
		<li>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:apply-templates/>
		</li>
	</xsl:template>

	<xsl:template match="d:simplelist[@type = 'inline']">
		<p class="simplelist">
			<xsl:for-each select="d:member">
				<xsl:if test="position() &gt; 1">, </xsl:if>
				<xsl:apply-templates/>
			</xsl:for-each>
		</p>
	</xsl:template>

	<xsl:template match="d:simplelist">
		<ul class="simplelist">
			<xsl:for-each select="d:member">
				<li><xsl:apply-templates/></li>
			</xsl:for-each>
		</ul>
	</xsl:template>

	<xsl:template match="d:variablelist">
		<dl>
			<xsl:for-each select="d:varlistentry">
				<dt><xsl:apply-templates select="d:term/node()"/></dt>
				<dd><xsl:apply-templates select="d:listitem/node()"/></dd>
			</xsl:for-each>
		</dl>
	</xsl:template>

	<!-- **************************************************
	     Tables
	     ************************************************** -->

	<xsl:template match="d:informaltable">
		<table cellspacing="0">
			<xsl:attribute name="class">
				<xsl:choose>
					<xsl:when test="@class"><xsl:value-of select="@class"/></xsl:when>
					<xsl:otherwise>reference</xsl:otherwise>
				</xsl:choose>
			</xsl:attribute>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:for-each select="d:col">
				<col width="{@width}"/>
			</xsl:for-each>
			<xsl:apply-templates select="d:thead | d:tbody | d:tr"/>
		</table>
	</xsl:template>

	<xsl:template match="d:thead">
		<thead><xsl:apply-templates select="d:tr"/></thead>
	</xsl:template>

	<xsl:template match="d:tbody">
		<tbody><xsl:apply-templates select="d:tr"/></tbody>
	</xsl:template>

	<!-- Closing rows of a content-model group carry nothing. -->
	<xsl:template match="d:tr[starts-with(@class, 'endGroup')]"/>

	<xsl:template match="d:tr">
		<tr>
			<xsl:if test="@class">
				<xsl:attribute name="class"><xsl:value-of select="@class"/></xsl:attribute>
			</xsl:if>
			<xsl:apply-templates select="d:th | d:td"/>
		</tr>
	</xsl:template>

	<xsl:template match="d:th">
		<th class="tableheading">
			<xsl:copy-of select="@align | @valign | @colspan | @rowspan"/>
			<xsl:apply-templates/>
		</th>
	</xsl:template>

	<xsl:template match="d:td">
		<xsl:param name="page"/>
		<!-- Rows of a content-model group are indented by their depth: startGroupN by N, groupN by
		     N + 1 (so group-1 is not indented). -->
		<xsl:variable name="row" select="../@class"/>
		<xsl:variable name="indent">
			<xsl:choose>
				<xsl:when test="preceding-sibling::*">0</xsl:when>
				<xsl:when test="starts-with($row, 'startGroup')">
					<xsl:value-of select="number(substring-after($row, 'startGroup'))"/>
				</xsl:when>
				<xsl:when test="starts-with($row, 'group')">
					<xsl:value-of select="number(substring-after($row, 'group')) + 1"/>
				</xsl:when>
				<xsl:otherwise>0</xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<td>
			<xsl:copy-of select="@align | @valign | @colspan | @rowspan"/>
			<xsl:if test="@class">
				<xsl:attribute name="class"><xsl:value-of select="@class"/></xsl:attribute>
			</xsl:if>
			<xsl:if test="$indent &gt; 0">
				<xsl:attribute name="style">padding-left: <xsl:value-of select="4 + 16 * $indent"/>px</xsl:attribute>
			</xsl:if>
			<xsl:if test="@class = 'keyIcon'">
				<img src="PrimaryKeyScreen.gif" alt=""/>
			</xsl:if>
			<xsl:apply-templates>
				<xsl:with-param name="page" select="$page"/>
			</xsl:apply-templates>
		</td>
	</xsl:template>

	<!-- **************************************************
	     Images: the screen image (imagedata without role).
	     ************************************************** -->

	<xsl:template match="d:mediaobject">
		<xsl:variable name="screen" select="d:imageobject/d:imagedata[not(@role = 'print')]"/>
		<xsl:variable name="data" select="($screen | d:imageobject/d:imagedata[not($screen)])[1]"/>
		<xsl:if test="$data">
			<div class="mediaobject">
				<xsl:if test="$data/../@role = 'left' or $data/../@role = 'center' or $data/../@role = 'right'">
					<xsl:attribute name="style">text-align: <xsl:value-of select="$data/../@role"/></xsl:attribute>
				</xsl:if>
				<img src="{$data/@fileref}" alt="{normalize-space(d:textobject)}">
					<xsl:if test="$data/@contentwidth or $data/@contentdepth">
						<xsl:attribute name="style">
							<xsl:if test="$data/@contentwidth">
								<xsl:text>max-width: </xsl:text>
								<xsl:value-of select="$data/@contentwidth"/>
								<xsl:if test="string(number($data/@contentwidth)) != 'NaN'">px</xsl:if>
								<xsl:text>; </xsl:text>
							</xsl:if>
							<xsl:if test="$data/@contentdepth">
								<xsl:text>max-height: </xsl:text>
								<xsl:value-of select="$data/@contentdepth"/>
								<xsl:if test="string(number($data/@contentdepth)) != 'NaN'">px</xsl:if>
							</xsl:if>
						</xsl:attribute>
					</xsl:if>
				</img>
			</div>
		</xsl:if>
	</xsl:template>

	<!-- **************************************************
	     Inline
	     ************************************************** -->

	<xsl:template match="d:emphasis">
		<xsl:param name="page"/>
		<xsl:choose>
			<xsl:when test="@role = 'strong' or @role = 'bold'">
				<strong>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</strong>
			</xsl:when>
			<xsl:otherwise>
				<em>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</em>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:subscript">
		<xsl:param name="page"/>
		<sub>
			<xsl:apply-templates>
				<xsl:with-param name="page" select="$page"/>
			</xsl:apply-templates>
		</sub>
	</xsl:template>

	<xsl:template match="d:superscript">
		<xsl:param name="page"/>
		<sup>
			<xsl:apply-templates>
				<xsl:with-param name="page" select="$page"/>
			</xsl:apply-templates>
		</sup>
	</xsl:template>

	<!-- linkend to an xml:id becomes page.html#id (plain text when the target is missing); a URL
	     stays a link. -->
	<xsl:template match="d:link">
		<xsl:variable name="url" select="(@url | @xlink:href | @linkend[starts-with(., 'http:') or starts-with(., 'https:') or starts-with(., 'mailto:')])[1]"/>
		<xsl:variable name="target" select="key('id', @linkend)[1]"/>
		<xsl:choose>
			<xsl:when test="$url">
				<a href="{$url}">
					<xsl:apply-templates/>
					<xsl:if test="not(node())"><xsl:value-of select="$url"/></xsl:if>
				</a>
			</xsl:when>
			<xsl:when test="$target">
				<a>
					<xsl:attribute name="href"><xsl:apply-templates select="$target" mode="href"/></xsl:attribute>
					<xsl:apply-templates/>
					<xsl:if test="not(node())"><xsl:value-of select="$target/d:title"/></xsl:if>
				</a>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-templates/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="processing-instruction('lb')">
		<br/>
	</xsl:template>

	<!-- Fields: the page number and count of the help file's pages, the document title. The date and
	     time fields have no value here: the transform is not given the publishing time. -->
	<xsl:template match="processing-instruction('twfield')">
		<xsl:param name="page"/>
		<xsl:variable name="name" select="substring-before(substring-after(., 'name=&quot;'), '&quot;')"/>
		<xsl:choose>
			<xsl:when test="$name = 'document-title'">
				<xsl:value-of select="$title"/>
			</xsl:when>
			<xsl:when test="$name = 'page-number'">
				<xsl:value-of select="$page"/>
			</xsl:when>
			<xsl:when test="$name = 'page-count'">
				<xsl:value-of select="$pageCount"/>
			</xsl:when>
		</xsl:choose>
	</xsl:template>

</xsl:stylesheet>
